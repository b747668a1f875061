/*
 * Keeps the player's progress and settings in one GameData object. GameDataManager loads it from
 * data.json in the persistent data path on first use and writes it back through SaveData. The
 * setters push changes outward: coin and VIP experience changes are broadcast through
 * EventManager, and the sound switches mute AudioManager sources, so those singletons must already
 * exist when the setters run.
 */
using System.IO;
using LitJson;
using UnityEngine;

[System.Serializable]
public class GameData
{
    /// <summary>
    /// 金币
    /// </summary>
    private float coins = 1000;
    public float Coins
    {
        get
        {
            return coins;
        }
        set
        {
            coins = value;
            // Listeners receive the amount truncated toward zero, so 12.7 coins is sent as 12.
            EventManager.GetInstance.TriggerEvent<int>("UpdateCoins", (int)coins);
        }
    }
    /// <summary>
    /// 音效开关
    /// </summary>
    private bool soundEffect;
    public bool SoundEffect
    {
        get
        {
            return soundEffect;
        }
        set
        {
            soundEffect = value;
            // False mutes the FX source. AudioManager must have run Start, or FX is null; the
            // GameMusic setter works the same way for BGM.
            AudioManager.GetInstance.FX.mute = !soundEffect;
        }
    }
    /// <summary>
    /// 音乐开关
    /// </summary>
    private bool gameMusic;
    public bool GameMusic
    {
        get
        {
            return gameMusic;
        }
        set
        {
            gameMusic = value;
            AudioManager.GetInstance.BGM.mute = !gameMusic;
        }
    }
    /// <summary>
    /// 震动
    /// </summary>
    private bool vibrate;
    public bool Vibrate
    {
        get
        {
            return vibrate;
        }
        set
        {
            vibrate = value;
        }
    }

    /// <summary>
    /// 关卡解锁状态
    /// </summary>
    public int[] levelUnlock;
    /// <summary>
    /// 是否引导状态
    /// </summary>
    public int[] levelGuide;
    /// <summary>
    /// 小工具解锁状态
    /// </summary>
    public int[][] gameToolUnlock;
    /// <summary>
    /// VIP房间物品购买状态
    /// </summary>
    public int[] vipRoomItems;

    public int currentCloth;
    /// <summary>
    /// 衣服解锁情况
    /// </summary>
    public int[] npcCloths;

    /// <summary>
    /// VIP等级
    /// </summary>
    private int vipLevel;
    public int VipLevel
    {
        // The level is the first index whose running total of levelSp reaches vipSp. With levelSp
        // {10, 20, 30} and vipSp 25, the sums are 10 and then 30, so the level is 1. If vipSp is
        // above the full total, the loop never breaks and the previous level is kept. Every read
        // also fires VIPIcon.
        get
        {
            int sum = 0;
            for (int i = 0; i < SingletonMono<GameManager>.GetInstance.VIPRoomData.levelSp.Length; i++)
            {
                sum += GameManager.GetInstance.VIPRoomData.levelSp[i];
                if (sum >= vipSp)
                {
                    vipLevel = i;
                    break;
                }
            }
            EventManager.GetInstance.TriggerEvent<int>("VIPIcon", vipLevel);
            return vipLevel;
        }
    }
    /// <summary>
    /// VIP经验
    /// </summary>
    private int vipSp;
    public int VipSp
    {
        get
        {
            return vipSp;
        }
        set
        {
            vipSp = value;
            EventManager.GetInstance.TriggerEvent<int>("VIPSp", vipSp);
        }
    }

    public GameData()
    {
        soundEffect = true;
        gameMusic = true;
        vibrate = true;
        // Six level flags, with only the first set to 1.
        levelUnlock = new int[] { 1, 0, 0, 0, 0, 0 };
        levelGuide = new int[6];
        npcCloths = new int[4];
        npcCloths[0] = 1;
        // Each Act value is used as a row index. Each row holds that activity's tool flags with
        // the first tool set to 1, and the Acne row is empty.
        gameToolUnlock = new int[5][];

        gameToolUnlock[(int)Act.FeetSkin] = new int[5];
        gameToolUnlock[(int)Act.Acne] = new int[] { };
        gameToolUnlock[(int)Act.Scrach] = new int[4];
        gameToolUnlock[(int)Act.Cupping] = new int[4];
        gameToolUnlock[(int)Act.Moxibustion] = new int[4];

        gameToolUnlock[(int)Act.FeetSkin][0] = 1;
        gameToolUnlock[(int)Act.Scrach][0] = 1;
        gameToolUnlock[(int)Act.Cupping][0] = 1;
        gameToolUnlock[(int)Act.Moxibustion][0] = 1;

        // One flag per VIP room item; VIPRoom sets an entry to 1 when that item is bought.
        vipRoomItems = new int[6];
    }
}
public class GameDataManager : Singleton<GameDataManager>
{
    /// <summary>
    /// 数据保存路径
    /// </summary>
    private string DataPath
    {
        get
        {
            /*sdcard/Android/data/package-name/files */
            return Application.persistentDataPath;
        }
    }

    public GameData data;

    /// <summary>
    /// An existing data.json is read back. Otherwise defaults are built and written at once, so the
    /// file exists on later runs.
    /// </summary>
    private GameDataManager()
    {
        string path = Path.Combine(DataPath, "data.json");
        if (File.Exists(path))
        {
            string json = File.ReadAllText(path);
            data = JsonMapper.ToObject<GameData>(json);
        }
        else
        {
            data = new GameData();
            SaveData();
        }

    }

    /// <summary>
    /// 保存
    /// </summary>
    public void SaveData()
    {
        string path = Path.Combine(DataPath, "data.json");

        var jd = JsonMapper.ToJson(data);
        var bytes = System.Text.Encoding.UTF8.GetBytes(jd);
        // FileMode.Create replaces any earlier file, so each save rewrites the whole JSON.
        var fs = File.Open(path, FileMode.Create);
        fs.Write(bytes, 0, bytes.Length);
        fs.Close();
    }

    /// <summary>
    /// 读取数据
    /// </summary>
    public GameData LoadData()
    {
        // Returns a separate object read from disk and leaves data unchanged. Returns null when
        // nothing has been saved.
        string path = Path.Combine(DataPath, "data.json");
        if (File.Exists(path))
        {
            return JsonMapper.ToObject<GameData>(File.ReadAllText(path));
        }
        return null;
    }
}
