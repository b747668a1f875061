using UnityEngine;

/// <summary>
/// AndoridMainfest配置项
/// 1、如果开启进程，则Android的Mainfest.xml中需要加这玩意
///         <meta-data android:name="process" android:value="com.game.showy" />
///2、第一个Activity名字得是com.game.common.SplashActivity,且能够跳转到unity.
///3、友盟统计需要加
///    <meta-data android:name="UMENG_APPKEY" android:value="UMENG_APPKEY" />
///    <meta-data android:name="UMENG_CHANNEL" android:value="UMENG_CHANNEL"/>
/// </summary>

public class AndroidMainfestConfig 
{
    /// <summary>
    /// 是否横屏
    /// </summary>
    public static bool islandscape = false;
    /// <summary>
    /// 公司名
    /// </summary>
    public static string companeName = "aaaaaaaaaaa";

    /// <summary>
    /// 游戏名
    /// </summary>
    public static string productName = "aaaaaaaaaaa";  
    
    /// <summary>
    /// 包名
    /// </summary>
    public static string packageName = "aaaaaaaaaaa";  
    
    /// <summary>
    /// 友盟key
    /// </summary>
    public static string umentKey = "aaaaaaaaaaa";


    /// <summary>
    ///国内游戏名
    /// </summary>
    public static string chinese_productName = "养生模拟器";
    /// <summary>
    /// //国内包名
    /// </summary>
    public static string chinese_packageName = "com.misatra.ysmnq";
    /// <summary>
    /// 国内友盟key
    /// </summary>
    public static string chinese_umentKey = "YOUR_UMENG_APPKEY";
    
}
