using UnityEngine;

namespace Dandara.Audio
{
    /// <summary>
    /// Musics from the sountrack
    /// </summary>
    public enum MusicID
    {
        No_Change = 0, //Tells the manager to keep the same track
        Nothing = 1, //No music playing - Stop all music
	
        MainTheme = 2, //MENU - Flag workshop
        MiniBossTheme = 3, //Miniboss theme
        CampTheme = 4, //Camp
	
        BossTheme = 5, //Boss theme
        LastBoss = 6, // Last boss theme
        RegularBattleTheme = 7, //For combats that are not bosses or minibosses.
	
        EldarBattle = 8,
        LastBossNoMusic = 9, //The no music for the last boss with the comment

        LazuliCreationStone = 10, //Played on creation Stone room
        LazuliBridge = 11, //Stone Bridge of Creation
	
        Credits = 12, //Credits
        MiniBossDesert = 13, //Miniboss theme
	
	
        OLD_WindyTemple = 50,
        OLD_Outdoors = 51, 
        OLD_VillageOfArtists=52,
        OLD_CityOfIntention=53 ,
        OLD_DreamsLands = 54, 
        OLD_Desert = 55,
        OLD_EldarFortress=56,
        OLD_EldarBattle=57 ,
        OLD_DarkWorld=58, 
	
        VoidStart = 100,
        VoidNoMusic = 101,
	    
        SimpleForest= 150,
        WindForest = 151,
        ForestNoBirds = 152,
        SimpleForestNoMusic = 153, 
        WindForestNoMusic = 154, 
        ForestNoBirdsNoMusic = 155, 

        RuinsCribOfCreation = 200, // Piano 
        TempleOfCreation = 201, //Strings
        TempleOfCreationNoInterrupt = 202,
        RemembranceRuins = 203,//Piano
        ColossalBridge = 204, //Piano (Bridge of stone)
        RemembranceAltar = 205, //Remembrance altar

        ArtistsVillage = 250, //Music box piano
        ArtistsVillageNPC = 251, //Music box piano
        ArtistsAbandonedHouse = 252, //Music box piano
        ArtistsVillageSewers = 253, //Caves - Music box piano
        ArtistsVillageWaterFall = 254, //Water fall

        DesertWindy = 300, //Desert Theme 
        DesertCave = 301, //Desert Theme
        DesertLibrary = 302,
        DesertWriter = 303, //Writer NPC
        DesertLibraryWindy = 304, //Music when library if not visited yet.
        DesertCaveNoMusic = 305,//Desert cave for the MAP theme piece
        DesertLibraryNoMusic = 306,//Desert Library for the MAP theme piece
	     
        IntentionCity = 350,
        IntentionNoMusic = 351,
        CribOfIntention = 352,
        IntentionAbandonedHouse = 353, //Quote (But alos, what made Dandara stay here?)

	     
        DreamLands = 400,  //A Coffin  (Crib hole, tube, southeast, Sky)
        DreamLandsNoMusic = 401, //Real nothing

        FortressInside = 450, //Mandatory
        FortressCity = 451, 
        FortressForest = 452, 
        FortressVoid = 453,  //Orchestra
        FortressNoMusic = 454, //Mostly noise
        FortressSurroundMusic = 455 //Noise

    }
}
