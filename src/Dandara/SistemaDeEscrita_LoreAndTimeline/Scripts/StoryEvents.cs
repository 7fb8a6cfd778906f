/// <summary>
/// List of story events in the game
/// WITH NO HOLES IN THE enum!!! SERIALIZATION ORDER DEPENDENT!
/// </summary>
public enum StoryEvent {
	/// <summary>
	/// None is never stored and GetEvent treats it as always unlocked.
	/// </summary>
	None,				// 0 - no event
	GameBeaten,			// 1 - the game was clear at a old state that no longer exists
	Map,				// 2 - the map is aquired at the begining of the game now
	PU_Dash,			// 3 - the dash powerup
	PU_Stone_Fear,		// 4 - stone of fear unlocked (in reality, it's BECAUSE the player got this stone that the
						//		narrative event was unlocked now)
	PU_Stone_Knowledge,	// 5 - stone of knowledge unlocked (same allegory as above)
	PU_Stone_Anger,		// 6 - stone of anger unlocked (same allegory as above)
	PU_Stone_Remembrance,	// 7 - stone of remembrance unlocked (same allegory as above)
	SalSphereLevel15,		// 8 - used to decide if they should advance the tutorial about sphere of salt
							// ... altered. This now represent the first time the player gets a maxCharges powerup
	PU_Stone_Creation,		// 9 - stone of cration unlocked (same allegory as above)
	PU_Stone_Intention,		// 10 - stone of intention unlocked (same allegory as above)
	EntranceSQ_Opened,		// 11 - the big entrance in Salt Queen's roon was clear at an older state of the game. Now it is open always
	/// <summary>
	/// The save holds a list of these values, so new events go at the end and existing ones keep
	/// their position.
	/// </summary>
	PU_Inverter,
	DeathTrail,
	HearthOfTheHill,
	HearthOfHappyness,
	LX0F2P8GXW,
	County1
}

/* How to use story events in the propper way:
 * 1 - Every object that should work differently depending on events in the game should have a "StoryEventDependency" MonoBehaviour script attached.
 * 		this scripts take a switchable and turn it on or off depending on wheter or not an event from StoryEvent enum is turned on or off.
 * 		the objects controlled by this script need to implement Switchable Interface (maybe a class with and override).
 * 2 - The data is managed by the StoryManager, witch is a Persistent Singleton. 
 */
