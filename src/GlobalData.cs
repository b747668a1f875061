/*
 * Shared asset for the win effect, recommendation and service icons, checkout item and coin
 * prefabs, and positive and negative attitude sprites.
 */
using UnityEngine;
[CreateAssetMenu(menuName = "GameData/GlobalData")]
public class GlobalData : ScriptableObject
{

    public GameObject winFX;

    public Sprite[] recommendSprites;

    public Sprite[] payServiceSprites;

    [Header("结算预制体")]
    public GameObject serviceItem;
    public GameObject toolItem;
    public GameObject payCoin;

    public Sprite[] positiveAttitudes;
    public Sprite[] nagtiveAttitudes;

}
