/*
 * Plays the game's music and sound effects through one scene-wide instance. At startup, the
 * inspector lists of template AudioSources are indexed by their GameObject names. Each enum
 * member's ToString must therefore match a template's name for that sound to play. Templates are
 * never played themselves: every call clones one, with 3D clones parented under the manager and
 * placed in the world and 2D clones at the scene root. Most clones are removed by a timed Destroy.
 * Tracked 3D clones sit in a list that is pruned of destroyed entries before it is searched or
 * stopped, and music prefabs are loaded from asset bundles on first use and destroyed when
 * switched off.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using UnityEngine.Audio;
using Brirario.Game.ResourceManaging;

public class SoundManager : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake; the last SoundManager to wake overwrites it.
    /// </summary>
    static public SoundManager Instance = null;

    /// <summary>
    /// Must be set in the inspector, because Awake queries it for three snapshots and
    /// TransitionSnapShot blends it.
    /// </summary>
    public UnityEngine.Audio.AudioMixer mixer;
    /// <summary>
    /// Left out of serialization because Awake fills these by name from the mixer on every run.
    /// </summary>
    [NonSerialized]
    public UnityEngine.Audio.AudioMixerSnapshot audioSnapshot_base;
    [NonSerialized]
    public UnityEngine.Audio.AudioMixerSnapshot audioSnapshot_beast;
    [NonSerialized]
    public UnityEngine.Audio.AudioMixerSnapshot audioSnapshot_popup;

    /// <summary>
    /// Live clones of the music prefabs, null while their track is off; only the Play*Music methods
    /// create and destroy them.
    /// </summary>
    AudioSource menuMusic;
    AudioSource guildWarMusic;
    /// <summary>
    /// Asset-bundle paths of the music prefabs; the AudioSource on each prefab's root is cloned,
    /// never played directly.
    /// </summary>
    public string path_menuMusic;
    public string path_guildWarMusic;

    /// <summary>
    /// Name-to-template index built by LoadSounds from l_sounds3D. Ordinal comparison makes lookup
    /// case-sensitive, so a template whose name differs from the enum only in casing is never
    /// found.
    /// </summary>
    Dictionary<string, AudioSource> sounds3D = new Dictionary<string, AudioSource>(StringComparer.Ordinal);
    /// <summary>
    /// Inspector-filled templates; null entries are skipped when indexing.
    /// </summary>
    public List<AudioSource> l_sounds3D = new List<AudioSource>();
    /// <summary>
    /// Clones made by Play3D without dontDestroy. Entries become Unity-null once their timed
    /// Destroy runs, which is why each reader first rebuilds the list without them.
    /// </summary>
    List<AudioSource> sources3D = new List<AudioSource>();
    /// <summary>
    /// Returns null rather than throwing when no template has this name.
    /// </summary>
    public AudioSource GetSound3D(string name)
    {
        AudioSource asr = null;
        sounds3D.TryGetValue(name,out asr);
        return asr;
    }

    /// <summary>
    /// 2D counterpart of sounds3D, filled from l_sounds2D with the same rules.
    /// </summary>
    Dictionary<string, AudioSource> sounds2D = new Dictionary<string, AudioSource>(StringComparer.Ordinal);
    public List<AudioSource> l_sounds2D = new List<AudioSource>();
    List<AudioSource> sources2D = new List<AudioSource>();
    public AudioSource GetSound2D(string name)
    {
        AudioSource asr = null;
        sounds2D.TryGetValue(name, out asr);
        return asr;
    }

	void Awake()
	{
		
		// Set first. Every lookup reads the dictionaries LoadSounds fills, so Play calls made
		// before this Awake find no templates.
		Instance = this;
        
        LoadSounds();

        // Names must exist in the assigned mixer for the fields to be usable.
        audioSnapshot_base = mixer.FindSnapshot("Snapshot_Base");
        audioSnapshot_beast = mixer.FindSnapshot("Snapshot_Beast");
        audioSnapshot_popup = mixer.FindSnapshot("Snapshot_PopUp");
	}

    /// <summary>
    /// The first template with a given name wins, and later ones are only logged. Keys are never
    /// removed, so calling this again logs every existing entry as a duplicate and adds only new
    /// names.
    /// </summary>
    public void LoadSounds()
    {
        foreach (AudioSource asr in l_sounds3D)
        {
            if (asr != null)
            {
                if (!sounds3D.ContainsKey(asr.name))
                {
                    sounds3D.Add(asr.name, asr);
                }
                else
                {
                    Logger.Log("Dictionary - sound already contains : " + asr.name + " key!");
                }
            }
        }

        foreach (AudioSource asr in l_sounds2D)
        {
            if (asr != null)
            {
                if (!sounds2D.ContainsKey(asr.name))
                {
                    sounds2D.Add(asr.name, asr);
                }
                else
                {
                    Logger.Log("Dictionary - sound already contains : " + asr.name + " key!");
                }
            }
        }
    }

    /// <summary>
    /// Turning music on loads and clones the prefab once and starts it only if it is not already
    /// playing, so repeated calls neither restart nor stack it. Turning it off, or calling while
    /// music is disabled in user settings, stops and destroys the clone, so the next play reloads
    /// the prefab.
    /// </summary>
    public void PlayMenuMusic(bool play)
    {
        if (!User.IsMusicEnabled)
        {
            play = false;
        }

        if (play)
        {
            if (menuMusic == null)
            {
                // The root AudioSource of the loaded prefab is cloned as a child of the manager.
                var prefab = AssetBundleManager.LoadResource<GameObject>(path_menuMusic, "music", false);
                var asr = prefab.GetComponent<AudioSource>();
                menuMusic = Instantiate(asr, transform) as AudioSource;
            }

            if (!menuMusic.isPlaying)
            {
                menuMusic.Play();
            }
        }
        else
        {
            // Nothing to stop when no clone exists.
            if (menuMusic == null)
                return;

            menuMusic.Stop();
            Destroy(menuMusic.gameObject);
            menuMusic = null;
        }
    }

    /// <summary>
    /// Same lifecycle as PlayMenuMusic but with its own clone field, so both tracks can be on at
    /// once.
    /// </summary>
    public void PlayGuildWarMusic(bool play)
    {
        if (!User.IsMusicEnabled)
        {
            play = false;
        }

        if (play)
        {
            if (guildWarMusic == null)
            {
                var prefab = AssetBundleManager.LoadResource<GameObject>(path_guildWarMusic, "music", false);
                var asr = prefab.GetComponent<AudioSource>();
                guildWarMusic = Instantiate(asr, transform) as AudioSource;
            }

            if (!guildWarMusic.isPlaying)
            {
                guildWarMusic.Play();
            }
        }
        else
        {
            if (guildWarMusic == null)
                return;

            guildWarMusic.Stop();
            Destroy(guildWarMusic.gameObject);
            guildWarMusic = null;
        }
    }

    /// <summary>
    /// Picks one of max consecutive enum values starting at clip, because integer Random.Range
    /// excludes max. For example, GUI_Element_01 with max 2 yields GUI_Element_01 or
    /// GUI_Element_02, and max 1 always yields clip itself.
    /// </summary>
    public void PlayRandom2D(eSoundClip2D clip, int max = 1, int loop = 1)
    {
        Play2D(clip + UnityEngine.Random.Range(0, max));
    }

    /// <summary>
    /// For example, fx_Game_Hit_Zombie_01 (9) with max 8 yields any of _01 to _08 (9 to 16). An
    /// offset past the end of a run lands on the next member, or on an unnamed value whose ToString
    /// is a number and which therefore finds no template.
    /// </summary>
    public AudioSource PlayRandom3D(eSoundClip3D clip, Vector3 pos, int max = 1, int loop = 1)
    {
        // Every enum-based 3D play is skipped, returning null, while CameraLogic is absent or its
        // main camera or that camera's object is off.
        if (CameraLogic.Instance != null &&
            CameraLogic.Instance.mainCamera.enabled &&
            CameraLogic.Instance.mainCamera.gameObject.activeSelf)
        {
            int newEnumVal = UnityEngine.Random.Range(0, max);

            return Play3D(clip + newEnumVal, pos, loop);
        }
        return null;
    }

    // play none multiple instanses
    public AudioSource Play3D(eSoundClip3D clip, Vector3 pos, int loop, bool one)
    {
        if (CameraLogic.Instance != null &&
            CameraLogic.Instance.mainCamera.enabled &&
            CameraLogic.Instance.mainCamera.gameObject.activeSelf)
        {
            // With one set, the call returns null instead of playing when a tracked clone is
            // already playing the same AudioClip as this enum's template. Clones made with
            // dontDestroy are not tracked and so never block it.
            if (one)
            {
                //check all sources
                List<AudioSource> newsources3D = new List<AudioSource>();
                
                // Destroyed clones compare equal to null in Unity, so this rebuild drops clones
                // whose timed Destroy has already run.
                foreach (var source in sources3D)
                {
                    if (source != null)
                        newsources3D.Add(source);
                }

                sources3D = newsources3D;

                //check all clips
                AudioSource adr = GetSound3D(clip.ToString());

                foreach(AudioSource a in sources3D)
                {
                    // Matches a live clone that is playing the same clip as this enum's template.
                    if (adr != null && a.isPlaying && a.clip == adr.clip)
                        return null;
                }
            }

            return Play3D(clip, pos, loop);
        }
        return null;
    }

    /// <summary>
    /// The default loop of 1 plays once and destroys the clone after one clip length.
    /// </summary>
    public AudioSource Play3D(eSoundClip3D clip, Vector3 pos, int loop = 1)
    {
        if (CameraLogic.Instance != null &&
            CameraLogic.Instance.mainCamera.enabled && 
            CameraLogic.Instance.mainCamera.gameObject.activeSelf)
        {
            AudioSource source = null;

            //Create a new source
            source = GetSound3D(clip.ToString());
            
            // An enum member with no matching template plays nothing and returns null.
            if (source != null)
            {
                return Play3D(source, pos, loop);
            }
        }
        return null;
    }

    /// <summary>
    /// Always plays once. With dontDestroy the clone is neither timed for destruction nor tracked,
    /// so the caller owns stopping and destroying it.
    /// </summary>
    public AudioSource Play3D(eSoundClip3D clip, Vector3 pos, bool dontDestroy)
    {
        if (CameraLogic.Instance != null &&
            CameraLogic.Instance.mainCamera.enabled &&
            CameraLogic.Instance.mainCamera.gameObject.activeSelf)
        {
            AudioSource source = null;
            
            //Create a new source
            source = GetSound3D(clip.ToString());
            
            if (source != null)
            {
                return Play3D(source, pos, 1, dontDestroy);
            }
        }
        return null;
    }

    /// <summary>
    /// Stops, without destroying, every tracked clone whose clip name equals the template's clip
    /// name. Stopped clones stay in the list until a timed Destroy removes them, and clones made
    /// with dontDestroy are untouched.
    /// </summary>
    public void Stop3D(eSoundClip3D clip)
    {
        //check all sources
        List<AudioSource> newsources3D = new List<AudioSource>();

        foreach (var source in sources3D)
        {
            if (source != null)
                newsources3D.Add(source);
        }

        sources3D = newsources3D;

        //check all clips
        foreach (AudioSource a in sources3D)
        {
            // Matching by clip name also stops clones of other templates whose clips share that
            // name.
            if (a.clip.name == GetSound3D(clip.ToString()).clip.name)
            {
                a.Stop();
            }
        }
    }

    /// <summary>
    /// Clones are stopped but not destroyed, so clones started with loop 0, which have no timed
    /// Destroy, remain in the scene silent.
    /// </summary>
    public void StopAll3D()
    {
        Debug.Log("Stopping all 3D sound sources...");

        //check all sources
        List<AudioSource> newsources3D = new List<AudioSource>();

        foreach (var source in sources3D)
        {
            if (source != null)
                newsources3D.Add(source);
        }

        sources3D = newsources3D;

        //stop all
        foreach (AudioSource a in sources3D)
        {
            a.Stop();
        }
    }

    /// <summary>
    /// The clone is not returned, and an enum member without a template is silently ignored.
    /// </summary>
    public void Play2D(eSoundClip2D clip)
    {
        //Create a new source
        AudioSource source = GetSound2D(clip.ToString());

        if (source != null)
        {
            Play2D(source);
            return;
        }
    }

    /// <summary>
    /// Returns the playing clone so the caller can stop it; nothing here destroys it. Returns null
    /// when the template is missing or sound is off.
    /// </summary>
    public AudioSource Play2DLoop(eSoundClip2D clip)
    {
        //Create a new source
        AudioSource source = GetSound2D(clip.ToString());

        if (source != null)
        {
            return Play2DLoop(source);
        }

        return null;
    }

    /// <summary>
    /// The clone sits at the scene root with the template's settings and is destroyed after one
    /// clip length.
    /// </summary>
    void Play2D(AudioSource audioSource)
    {
        // The setting is checked per play, so turning sound off affects only new sounds, not
        // clones already playing.
        if (!User.IsSoundEnabled)
        {
            return;
        }

        var asr = Instantiate(audioSource);
        asr.Play();
        Destroy(asr.gameObject, asr.clip.length);
    }

    AudioSource Play2DLoop(AudioSource audioSource)
    {
        if (!User.IsSoundEnabled)
        {
            return null;
        }

        var asr = Instantiate(audioSource);
        asr.Play();
        return asr;
    }

    /// <summary>
    /// Core path behind every enum-based 3D overload. loop 1 plays once; loop 0 loops with no timed
    /// Destroy; n greater than 1 loops and is destroyed after n clip lengths, e.g. a 0.8 s clip
    /// with loop 3 lasts 2.4 s. Negative values leave looping off and schedule no Destroy.
    /// </summary>
    public AudioSource Play3D(AudioSource clip, Vector3 pos, int loop, bool dontDestroy = false)
    {
        if (!User.IsSoundEnabled)
        {
            return null;
        }

        if (clip == null)
        {
            return null;
        }

        var asr = Instantiate(clip, transform);
        asr.transform.position = pos;
        asr.Play();

        if (loop > 1 || loop == 0)
        {
            asr.loop = true;
        }

        if (!dontDestroy)
        {
            // The delay uses the template's clip length, since the clone plays the same clip.
            if (loop > 0) Destroy(asr.gameObject, clip.clip.length * loop);
            // Only listed clones are reachable by the one-instance check, Stop3D and StopAll3D.
            sources3D.Add(asr);
        }
        return asr;
    }


    //3d sound enumerator
    public enum eSoundClip3D
    {
        /// <summary>
        /// Names double as template GameObject names. Numbered runs must stay contiguous, because
        /// the random pickers reach variants by adding an offset to the first member.
        /// </summary>
        fx_Game_Explosion_Car_01 = 0,
        fx_Game_Explosion_Car_02,
        fx_Game_Explosion_Car_03,
        fx_Game_Explosion_Car_04,
        fx_Game_Explosion_Barrel_01,
        fx_Game_Explosion_Barrel_02,
        fx_Game_Hit_Barrier_01,
        fx_Game_Hit_Barrier_02,
        fx_Game_Hit_Barrier_03,
        fx_Game_Hit_Zombie_01,
        fx_Game_Hit_Zombie_02,
        fx_Game_Hit_Zombie_03,
        fx_Game_Hit_Zombie_04,
        fx_Game_Hit_Zombie_05,
        fx_Game_Hit_Zombie_06,
        fx_Game_Hit_Zombie_07,
        fx_Game_Hit_Zombie_08,
        fx_Game_Hit_Car_01,
        fx_Game_Hit_Car_02,
        fx_Game_Hit_Car_03,
        fx_Game_Hit_Car_04,
        fx_Game_Hit_Car_05,
        fx_Game_Hit_Car_06,
        fx_Game_Explosion_Striker_01,
        fx_Game_Explosion_Striker_02,
        fx_Game_Explosion_Striker_03,
        fx_Game_Explosion_Striker_04,
        fx_Game_Fire_Big_01,
        fx_Game_Weapon_MachineGun_Loop,
        fx_Game_Weapon_MachineGun_End,
        fx_Game_Weapon_RocketLauncher,
        fx_Game_Weapon_Shotgun_01,
        fx_Game_Weapon_Shotgun_02,
        fx_Game_Weapon_Shotgun_03,
        fx_Game_Slice_Zombie_01,
        fx_Game_Slice_Zombie_02,
        fx_Game_Slice_Zombie_03,
        fx_Game_Slice_Zombie_04,
        fx_zombievoices_02,
        fx_zombievoices_03,
        fx_zombievoices_05,
        fx_zombievoices_07,
        fx_zombievoices_08,
        fx_zombievoices_09,
        fx_zombievoices_10,
        fx_zombievoices_19,
        fx_zombievoices_21,
        fx_zombievoices_23,
        fx_zombievoices_24,
        fx_Car_TireSkid_loop,
        fx_Car_Ramp_Up_01,
        fx_Car_Ramp_Down_01,
        /// <summary>
        /// 52 is the value the implicit count from fx_Car_Ramp_Down_01 (51) would give anyway.
        /// </summary>
        fx_zombieshouts_01 = 52,
        fx_zombieshouts_02,
        fx_zombieshouts_03,
        fx_zombieshouts_04,
        fx_zombieshouts_05,
        fx_zombieshouts_06,
        fx_zombieshouts_07,
        fx_zombieshouts_08,
        fx_zombieshouts_09,
        fx_zombieshouts_10,
        fx_zombiestrikershouts_01,
        fx_zombiestrikershouts_02,
        fx_zombiestrikershouts_03,
        fx_zombiestrikershouts_04,
        /// <summary>
        /// After fx_zombiestrikershouts_04 (65) the values 66 to 103 have no name, so a random
        /// offset into that gap finds no template.
        /// </summary>
        fx_Game_Weapon_Rifle = 104,
        fx_PowerUp,
        fx_Coin,
        fx_Game_Hit_Splash_Zombie_01,
        fx_Game_Hit_Splash_Zombie_02,
        fx_Game_Hit_Splash_Zombie_03,
        fx_Game_Hit_Splash_Zombie_04,
        fx_Game_Hit_Splash_Zombie_05,
        fx_Game_Beast_Start,
        fx_Game_Beast_Loop,
        fx_Game_Beast_Heartbeat_01,
        fx_Game_Crash_Car_01,
        fx_Game_Crash_Car_02,
        fx_Game_Crash_Car_03,
        fx_Game_Crash_Car_04,
        fx_Game_Jumper_Attack_01,
        fx_Game_Jumper_Attack_02,
        fx_Game_Jumper_Attack_03,
        fx_Game_Jumper_Attack_04,
        fx_Game_Jumper_Voice_Hit_01,
        fx_Game_Jumper_Voice_Hit_02,
        fx_Game_Jumper_Voice_Hit_03,
        fx_Game_Jumper_Voice_Crazy_01,
        fx_Game_Jumper_Voice_Crazy_02,
        fx_Game_Jumper_Voice_Crazy_03,
        fx_Game_Jumper_Voice_Crazy_04,
        fx_Game_Crusher_Voice_Scream_01,
        fx_Game_Crusher_Voice_Scream_02,
        fx_Game_Crusher_Voice_Scream_03,
        fx_Game_Crusher_Voice_Scream_04,
        fx_vehicle_idle_4_turret,
        fx_Game_Weapon_TurretShot_01,
        fx_Game_Weapon_TurretShot_02,
        fx_Game_Weapon_TurretShot_03,
        fx_Game_Weapon_TurretShot_04,
        fx_Game_Revive,
        fx_Game_ZombieSawing,
        fx_Game_HeadShot_01,
        fx_Game_HeadShot_02,
        fx_Game_HeadShot_03,
        fx_Game_ZombieSawing_2,
        fx_Game_Crate_Pickup,
        fx_Game_Hit_Crusher_Ground_01,
        fx_Game_Hit_Crusher_Ground_02,
        fx_Game_Hit_Crusher_Ground_03
    }

    //2d sound enumerator
    public enum eSoundClip2D
    {
        /// <summary>
        /// Same naming rule as the 3D enum: each name must equal a 2D template's GameObject name.
        /// </summary>
        GUI_Button_01 = 0,
        GUI_Button_Buy_01,
        GUI_Buy_Parts_Fx_01,
        GUI_Hud_Ingame_Message_01,
        GUI_Hud_Mission_Complete_01,
        GUI_Hud_Score_01,
        GUI_PopUp_Base_01,
        GUI_PopUp_Hit_01,
        GUI_PopUp_Reward_Item_01,
        GUI_PopUp_Riff_Level_Up_01,
        GUI_PopUp_Riff_Unlock_01,
        GUI_PopUp_Star_01,
        GUI_StartPanel_Slide_01,
        GUI_PopUp_Riff_New_Car_01,
        GUI_PopUp_Progress_01,
        GUI_Timer_Start_01,
        GUI_Part_Select_01,
        GUI_MapBadge_Special_01,
        GUI_PopUp_Small_Base_01,
        GUI_PopUp_Reward_Item_02,
        GUI_Empty_Bullet_Shells_01,
        GUI_GunShot_01,
        GUI_GameMode_Unlock_01,
        GUI_TimerTicket_Use_01,
        GUI_Cash_Add_01,
        GUI_Element_01,
        GUI_Element_02,
        GUI_ScoreCalc_01,
        fx_Turret_Rifle_Reload,
        GUI_Button_Close_01,
        GUI_Button_Forge_01,
        GUI_Forge_01,
        GUI_Mystery_Box_Open_01,
        GUI_Results_Crate_01,
        GUI_Reward_Item_01,
        GUI_MapBadge_Complete_01,
        GUI_MapBadge_Unlock_01,
        Game_Weapon_Reload_part_01,
        Game_Weapon_Reload_part_02,
        Game_Weapon_Reload_part_03,
        Game_Weapon_Reload_part_04,
        Game_Weapon_Reload_part_05,
        GUI_Story_Card_Flash_Hit_01,
        GUI_Story_Card_Move_01,
        GUI_Story_Card_Tick_01,
        GUI_Story_Card_Rev_01,
        Game_Challenge_Star_Lost_01,
        GUI_Evolve_Weapon_01,
        GUI_PopUp_Hit_02,
        GUI_PopUp_Rise_01,
        GUI_PVP_Start_01,

        GUI_GW_Battle_Elem_Att_01,
        GUI_GW_Battle_Elem_Att_02,
        GUI_GW_Battle_Elem_Att_03,
        GUI_GW_Battle_Elem_Count_01,
        GUI_GW_Battle_Elem_Crit_01,
        GUI_GW_Battle_Elem_Crit_02,
        GUI_GW_Battle_Elem_Dodge_01,
        GUI_GW_Battle_Elem_Dodge_02,
        GUI_GW_Battle_Elem_Kill_01,
        GUI_GW_Battle_Elem_Kill_02,
        GUI_GW_Battle_Elem_Kill_03,
        GUI_GW_Battle_Extra_Damage_01,
        GUI_GW_Battle_Sudden_Death_01,
        GUI_GW_Map_Building_Explode,
        GUI_GW_Map_Building_Revive,
        GUI_GW_Map_Item_Activate_01,
        GUI_GW_Map_Item_Socket_01,
        GUI_GW_PopUp_Finish_Hit_01,
        GUI_GW_PopUp_Finish_Horns_01,
        GUI_GW_PopUp_Finish_Horns_02,
        GUI_GW_PopUp_Finish_Whoosh,
        GUI_GW_Battle_Socket_Item_01
    }

    /// <summary>
    /// Blends the mixer fully (weight 1) into the one snapshot over time seconds, e.g.
    /// audioSnapshot_beast with 0.5 fades to it in half a second.
    /// </summary>
    public void TransitionSnapShot(AudioMixerSnapshot snapshot, float time)
    {
        mixer.TransitionToSnapshots(new AudioMixerSnapshot[] { snapshot }, new float[] { 1f }, time);
    }
}
