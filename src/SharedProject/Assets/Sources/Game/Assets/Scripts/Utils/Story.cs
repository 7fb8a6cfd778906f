using UnityEngine;

/// <summary>
/// Events enum. Stored key will be the value
/// </summary>
public enum StoryEvent {
    None = 0,
    NONE = None,
    Started = 1,
    Ended = 2,
    OpenedEldarDoor = 3, //These events don't give exp and stones
    OpenedFirstWeaponChest = 4,

    Boss_Kill_1 = 50, 
    Boss_Kill_2 = 51,
    Boss_Kill_3 = 52,
    Boss_Kill_4 = 53,
    Boss_Kill_5 = 54,
    Boss_Kill_6 = 55,
    Boss_Kill_7 = 56,

    Miniboss_Kill_1 = 57, 
    Miniboss_Kill_2 = 58,
    Miniboss_Kill_3 = 59,
    Miniboss_Kill_4 = 60,

    PU_Stone_Creation = 100, 
    PU_Stone_Remembrance = 101,
    PU_Stone_Intention = 102,
    PU_Stone_Dreams = 103,
    PU_Health = 110,
    PU_Ammo = 111,
    PU_HealthFlask = 112,
    PU_Map = 113,
    PU_Shield = 114,
    PU_ManaFlask = 115,
    PU_HealthFlaskUpgrade = 116,
    PU_ManaFlaskUpgrade = 117,
    PU_Money = 118,
    PU_DandaraArrow = 119,
    PU_ManaWeapon = 120, //Paper airplane

    Weapon_Missile = 150, //Original bazooka
    Weapon_EnergyBall = 151, //Energy ball
    Weapon_Remembrance = 152, //Bubble
    Weapon_Bounce = 153, //Puddler
    Weapon_Nail = 154, //Koopa
    Weapon_Vaccum = 155, //Suck hoover
    Weapon_Laser = 156, //X-Master
    Weapon_Mine = 157, //Sunspot
    Weapon_Firewall = 158, //Village translator

    //Dialogue
    D_Painter = 200,
    D_Musician = 201,
    D_CreatGuardBridge = 202,
    D_Eldar1 = 203,

    HUD_Unlock = 250,

    Char_Painter = 300,
    Char_Musician = 301,
    Char_GameDev = 302,
    Char_Boss1_NoName = 303,
    Char_A1Boss = 304,
    Char_A2Boss = 305,
    Char_Writer = 306,
    Char_AFBoss1 = 307,
    Char_AFBoss2 = 308,

    //Cutscene
    Cutscene_FavelaHUB = 500,
    Cutscene_CampDiscovery = 501,
}
