/*
 * Boss health container that, only once, binds itself to the HUD boss bar, shows the boss's name
 * and info, unlocks the character's story event and starts boss music. On death it removes the
 * bar, switches to the death music and unlocks killEvent. OnDestroy also removes the bar whenever
 * a HUD exists.
 */
using UnityEngine;

public class BossHealthContainer : HealthContainer
{
	public bool showBossBarOnStart;
	public StoryEvent killEvent;
	public DialogueSystem.DialogueCharacter bossCharacter;

	/// <summary>
	/// Nothing means the current music is kept.
	/// </summary>
	public Dandara.Audio.MusicID bossMusic = Dandara.Audio.MusicID.Nothing;
	public Dandara.Audio.MusicID bossDeadMusic;

	
	private bool showedHealth;
	
	private void Start()
	{
		if (showBossBarOnStart)
		{
			ShowBossHealth();
		}
	}
	
	public bool AlreadyShownBossHealth()
	{
		return showedHealth;
	}
	
	[Button]
	public void ShowBossHealth()
	{
		// Repeat calls return here, so text, story unlock and music happen only once.
		if (showedHealth)
		{
			return;
		}
		
		PersistentSingleton<HUDManager>.instance.bossHealthInfo.SetBoss(this);
		PersistentSingleton<HUDManager>.instance.bossHealthInfo.ShowCurrentHealth();
		
		if (bossCharacter)
		{
			PersistentSingleton<HUDManager>.instance.ShowBossText(bossCharacter.characterName, bossCharacter.characterInfo);
            PersistentSingleton<StoryManager>.instance.UnlockEvent(bossCharacter.storyEvent);
		}
		
		if (bossMusic != Dandara.Audio.MusicID.Nothing) {
            PersistentSingleton<Dandara.Audio.MusicManager>.instance.ChangeMusic(bossMusic);
		}
		
		showedHealth = true;
	}

	public void OnDestroy()
	{
		if (PersistentSingleton<HUDManager>.instance != null)
		{
			PersistentSingleton<HUDManager>.instance.bossHealthInfo.RemoveCurrentBoss();
		}
	}

	public override void Die(HealthEffectType type)
	{
		base.Die(type);
		
		PersistentSingleton<HUDManager>.instance.bossHealthInfo.RemoveCurrentBoss();
		
		// Here the enum's default value, not Nothing, means no change of music.
		if (bossDeadMusic != default(Dandara.Audio.MusicID)) {
            PersistentSingleton<Dandara.Audio.MusicManager>.instance.ChangeMusic(bossDeadMusic);
		}
		
		if (killEvent != default(StoryEvent))
		{
            PersistentSingleton<StoryManager>.instance.UnlockEvent(killEvent);
		}
	}
}
