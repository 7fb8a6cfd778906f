/*
 * Ids for UI sounds, grouped into blocks by explicit starting values: general sounds count up from
 * 0 to 19, pause sounds start at 50, menu sounds at 100, Sleep is 150, dialogue sounds start at
 * 200 and logos at 300.
 */
using UnityEngine;

namespace Dandara.Audio
{
    public enum UISoundID
    {
        //GENERAL User Interface sounds
        Button,
        Warning,

        Button_Load,
        Slider_Slide,
        Map_Open,
        Map_Close,
        Camp_Open,
        Camp_Close,
        Rise_Flag,
        Level_Introduction,
        Powerup_Fanfarre,

        Button_Select,
        Return,

        ButtonBuy,
        TrashIcon,
        TrashIcon_Return,
        CheckBox,
        ButtonDisabled,
        NoMoneyEnough,
        GlossaryMenu,

        //IN-GAME User Interface Sounds
        Pause = 50,
        /// <summary>
        /// Unpause has no value of its own, so it takes Pause plus one, 51; DeleteGame likewise
        /// becomes 101.
        /// </summary>
        Unpause,

        //Menu UI
        StartGame = 100,
        DeleteGame,

        Sleep = 150,


        //In Game UI

        Dialogue_Misc = 200,
        Dialogue_Boss1 = 220, 
        Dialogue_BossEldar = 221,
        Dialogue_Friend1 = 240,
        Dialogue_FriendBig = 241,


        //LOGO
        LogoZenlaVan = 300,
        LogoJalreRen = 301
    }
}
