/*
 * Plays short UI sound effects through one AudioSource that it adds to its own GameObject.
 * InitializeIfNeeded must run before any play method. It sets wordGame from
 * WordfitGameManager.INSTANCE, loads every clip from Resources and creates the source. Each play
 * method goes through PlaySound, which checks the sound preference and sends any exception to
 * ReportError.
 */
using System;
using UnityEngine;

public class WordfitSoundManager : MonoBehaviour
{

    private WordfitGameManager wordGame;

    private AudioSource audioChannelUI;

    // Clicking words
    private readonly AudioClip[] soundWordClick = new AudioClip[8];

    // Clicking button
    private AudioClip soundClickButton;

    // Stomp
    private AudioClip soundStomp;

    // Eraser
    private AudioClip soundRubber;

    // Subtle click when a single letter is placed
    private AudioClip soundSubtleSingleLetterPlaced;

    // Softer sound when selecting a slot
    private AudioClip soundSlotSelected;

    // Error sound when word dropped on invalid slot
    private AudioClip soundWrongPlacement;

    // Win sound
    private AudioClip soundVictory;

    /**
	 * Prevent playing multiple letter sounds simultaneously
	 */
    private float lastPlayedSoundSubtleLetterTime;

    public WordfitSoundManager()
    {

    }

    public void InitializeIfNeeded()
    {
        // A non-null wordGame marks the work as done, so repeat calls add no second AudioSource.
        if (wordGame != null) return;
        wordGame = WordfitGameManager.INSTANCE;

        for (int i = 1; i <= 8; ++i)
        {
            // Resources word_lock_01 to word_lock_08 fill indices 0 to 7.
            soundWordClick[i - 1] = Resources.Load<AudioClip>("Sounds/word_lock_0" + i);
        }

        soundClickButton = Resources.Load<AudioClip>("Sounds/button_press");

        soundStomp = Resources.Load<AudioClip>("Sounds/stomp");

        soundRubber = Resources.Load<AudioClip>("Sounds/sound_rubber");

        soundSubtleSingleLetterPlaced = Resources.Load<AudioClip>("Sounds/subtle_single_letter");
        soundSlotSelected = Resources.Load<AudioClip>("Sounds/slot_selected");
        soundWrongPlacement = Resources.Load<AudioClip>("Sounds/wrong_placement");
        soundVictory = Resources.Load<AudioClip>("Sounds/win_game");

        audioChannelUI = gameObject.AddComponent<AudioSource>();
    }

    // =========================== Play Sound Helper Functions ===================

    private void PlaySound(AudioClip soundClip, AudioSource refChannel)
    {
        try
        {
            if (!wordGame.prefsManager.IsSoundEnabled())
            {
                return;
            }

            // With a single shared source, setting a new clip and calling Play cuts off whatever
            // sound was playing.
            refChannel.clip = soundClip;
            refChannel.Play();

            return;
        }
        catch (Exception e)
        {
            Debug.Log("Sound except: " + e.Message);
            wordGame.ReportError("PLAY_SOUND_EXCEPT", e);
        }
    }

    // ================== Play Sound Functions =====================

    public void PlayButtonSound()
    {
        PlaySound(soundClickButton, audioChannelUI);
    }

    public void PlayWordClickSound()
    {
        // The int overload's upper bound is exclusive, giving indices 0 to 7.
        AudioClip wordClickClip = soundWordClick[UnityEngine.Random.Range(0, 8)];
        
        PlaySound(wordClickClip, audioChannelUI);

        return;
    }

    public void PlaySubtleWordPreviewSound()
    {
    }

    public void PlaySoundWordDroppedOnInvalidSlot()
    {
        PlaySound(soundWrongPlacement, audioChannelUI);
    }

    public void PlaySubtleLetterPlacedSound()
    {
        // Drops calls within 0.1 s of the last one: played at 5.00, a call at 5.05 is skipped, one
        // at 5.10 plays. Real time ignores Time.timeScale.
        if (lastPlayedSoundSubtleLetterTime + 0.1f > Time.realtimeSinceStartup)
        {
            return;
        }

        lastPlayedSoundSubtleLetterTime = Time.realtimeSinceStartup;

        PlaySound(soundSubtleSingleLetterPlaced, audioChannelUI);

        return;
    }

    public void PlaySoundVictory()
    {
        PlaySound(soundVictory, audioChannelUI);
    }

    public void PlaySoundEraseWord()
    {
        PlaySound(soundRubber, audioChannelUI);
    }

    public void PlaySoundSelectedSlot()
    {
        PlaySound(soundSlotSelected, audioChannelUI);
    }

    public void PlaySoundStomp()
    {
        PlaySound(soundStomp, audioChannelUI);
    }
}
