/*
 * Holds the billing state shared by the treatment actors: named charges in payList, billed tool
 * sprites in usedTools, and service IDs not yet started in nextServices. ResetServices empties all
 * three and refills IDs 0 to 4. It runs on construction and again in Exit, so each payment starts
 * a new visit.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PayMgr : Singleton<PayMgr>
{
    public Dictionary<string, float> payList = new Dictionary<string, float>();
    //下一次提供的服务ID序列
    public List<int> nextServices = new List<int>();
    public List<Sprite> usedTools = new List<Sprite>();
    private PayMgr()
    {
        ResetServices();
    }

    public void Init()
    {
        Singleton<UIManager>.GetInstance.TryGetPanel<PayPanel>("PayPanel",UILayer.Bot);
        SingletonMono<AudioManager>.GetInstance.PlayFX(GameManager.GetInstance.AudioData.win,1);
    }

    public void Excute()
    {
        
    }

    public void Exit()
    {
        Singleton<UIManager>.GetInstance.PopPanel("PayPanel",UILayer.Bot);
        Singleton<PayMgr>.GetInstance.ResetServices();
    }

    public void ResetServices()
    {
        payList.Clear();
        usedTools.Clear();
        nextServices.Clear();
        nextServices.AddRange(new []{0,1,2,3,4});
    }

    /// <summary>
    /// Sums every charge; it returns zero when payList is empty.
    /// </summary>
    public float totalCoins
    {
        get
        {
            float coin = 0;
            foreach (var item in payList)
            {
                coin+=item.Value;
            }

            return coin;
        }
    }

    public void GetSp()
    {
        // Adds a random integer from 20 to 29 to VipSp.
        Singleton<GameDataManager>.GetInstance.data.VipSp+=UnityEngine.Random.Range(20,30);
        var vip = Singleton<GameDataManager>.GetInstance.data.VipLevel;
    }
}
