// Stand-in for UnityEngine's Android bridge (AndroidJavaClass, AndroidJavaObject) and for the two Java
// classes the game calls: the ads activity com.game.common.UnityMainActivity, which prints each call and
// answers as the activity would, and com.unity3d.player.UnityPlayer.currentActivity.
using System;
using StandIn;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        protected readonly string className;
        public AndroidJavaObject(string className) { this.className = className; }

        public T Call<T>(string method, params object[] args) => (T)AdsActivity.Call(className, method, args);
        public void Dispose() => Console.Out.Flush();
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
        public void CallStatic(string method, params object[] args) => AdsActivity.Call(className, method, args);
        public T GetStatic<T>(string field) => (T)AdsActivity.Call(className, field, null);
    }
}

namespace StandIn
{
    /// <summary>The Java side: the ad strategy the host is given, and the activity's answers, sent as
    /// messages to the engine's objects on the next frame.</summary>
    public static class AdsActivity
    {
        public static int ggtype = 1;
        /// <summary>How a rewarded video ends: complete, close or failed.</summary>
        public static string video = "complete";

        internal static object Call(string cls, string method, object[] args)
        {
            if (cls == "com.unity3d.player.UnityPlayer")
            {
                if (method == "currentActivity") return new UnityEngine.AndroidJavaObject("com.game.common.UnityMainActivity");
                throw new MissingMethodException(cls, method);
            }
            if (method == "getGGtype") return ggtype;
            Console.WriteLine($"[ads] {method}{(args != null && args.Length > 0 ? " " + string.Join(" ", args) : "")}");
            switch (method)
            {
                case "showVideo": Answer("onVideo" + char.ToUpper(video[0]) + video.Substring(1)); break;
                case "enterVivoGameCenter": Answer("enterVivoGameCenterSucccess"); break;
                case "exitGame": Answer("unityExitGame"); break;
            }
            return null;
        }

        /// <summary>The activity's message to the engine (UnitySendMessage), run on the next frame.</summary>
        public static void Answer(string message) =>
            Engine.Context.Post(_ => UnityEngine.GameObject.Find("ADManager")?.SendMessage(message), null);
    }
}
