using UnityEngine;

namespace Dandara.Audio
{
    public enum SFXSource
    {
        Ambient, //Any SFX on the abient scale. Can be really far away, or close by
        Gameplay, //A player sound, or also any sound of items Dandara will pick up
        UI,
        Ambient_Far, //SFX that can be really far away (inside of a wall)
        Ambient_Really_Far, //SFX that really shouldnt be heard, as its really far away. It wont be played, if not really in the level. (Villager talking in a far house, for instance)
        Ambient_Close,//SFX that should be louder than other SFX from the same level (Close by NPC, or close by enemy)
        Ambient_CameraShow, //SFX made just for the camera show
        UI_Pauseable,
    }
}
