/*
 * Represents one player or opponent vehicle. It builds its list of available parts from resource
 * data and the user's inventory, keeps current and maximum fuel and armor, equips the weapons
 * found on added parts, and turns each road-object collision into calls to game logic, missions,
 * score, sound, effects and physics. Init must run first: it stores the save data, rebuilds the
 * parts, initialises the model, then either sets run stats from Parameters or prepares the garage
 * view, and only after that initialises physics. Weapon methods work on equipedWeapons, which
 * InitWeapons or InitTurretMode fill; Parameters and the shooting checks read only its first
 * entry.
 */
using System;
using System.IO;
using UnityEngine;
using System.Collections.Generic;
using Brirario.DataModel;
using Brirario.Game.ResourceManaging;
using Brirario.Tools;
using Brirario.Sound;
using Brirario.GUIs;
using System.Linq;

public class Vehicle : MonoBehaviour
{
    public delegate void dOnShifting (int dir);
    public dOnShifting OnShifting;

    public int vehicleID;
	/// <summary>
	/// Part IDs that RefreshPartDatas marks as stock parts when it rebuilds the parts list.
	/// </summary>
	public List<int> stockPartIDs;
	[HideInInspector]
	public List<Part> parts;

    public Vector2 garageShadowScale = Vector2.one;
    public float cameraDistanceInGarage = 8f;
    public Vector3 cameraOffset = new Vector3(0, 5.3f, -9);
    public float cameraAngle = 18;

    public VehicleModel vehicleModel;

    [HideInInspector]
    public VehiclePhysics vehiclePhysics;
    public VehicleSound vehicleSound;
    public VehicleEffects vehicleEffects;

    /// <summary>
    /// RefreshPartDatas replaces this list, so anything assigned in the inspector is discarded on
    /// the next rebuild.
    /// </summary>
    public List<Part> stockParts = new List<Part>();
    [HideInInspector]
    public List<Part> addedParts = new List<Part>();

    /// <summary>
    /// Filled by InitWeapons or InitTurretMode; the entry at index 0 feeds Parameters,
    /// GetEquipedWeapon and IsWeaponEnabledToShoot.
    /// </summary>
    private List<Weapon> equipedWeapons = new List<Weapon>();

    public RoadObject connectedZombie;
	/// <summary>
	/// World z position at the most recent zombie hit; Update measures the distance driven since
	/// then.
	/// </summary>
	private float lastHitZombie;
    public Slicer anim_slicer;
    public Animation specialEffects;

    /// <summary>
    /// Accumulated in Update only on one specific level while the game is in progress, split by
    /// whether either of the first two zombie slots holds a zombie; Init resets both to zero.
    /// </summary>
    private float timeWithGrabbers, timeWithoutGrabbers;

    public bool diedInZombieHit = false;

    [HideInInspector]
    public float maxFuel = 0;
    [HideInInspector]
    public float _actualFuel { 
        get { 
            return actFuel; 
        } 
        set { 
            actFuel = value;
        }
    }

    private float actFuel = 0;

    [HideInInspector]
    public float maxArmor = 0;
    /// <summary>
    /// Read-only view of maxArmor, which Init sets outside the garage.
    /// </summary>
    public float MaxArmor
    {
        get
        {
            return maxArmor;
        }
    }
    [HideInInspector]
    public float _actualArmor { 
        get { 
            return actArmour; 
        } 
        set { 
            actArmour = value;
        }
    }

    private float actArmour = 0;

    // multipliers:
    [HideInInspector]
    public float _extraCashMultiplier = 1;
    [HideInInspector]
    public float _extraScoreMultiplier = 1;
    [HideInInspector]
    public float _extraBeastModeTime = 0;
    [HideInInspector]
    public float _comboTimer = 0;

    /// <summary>
    /// Recomputed on every read from dVehicle, the first equipped weapon's data and the inventory
    /// parts for vehicleID. If no weapon is equipped yet, as when Init reads it before any
    /// InitWeapons call, null is passed for the weapon.
    /// </summary>
    public VehicleParameters Parameters 
    { 
        get 
        { 
            return VehicleParameters.GetVehicleParameter(this.dVehicle, equipedWeapons.Count > 0 ? equipedWeapons[0].dWeapon : null, User.Me.Inventory.GetParts(vehicleID)); 
        } 
    }

    [NonSerialized]
    public DVehicle dVehicle;

    public bool IsOpponent = false;

    /// <summary>
    /// Scans addedParts and returns true at the first weapon part; an empty list gives false.
    /// </summary>
    public bool HasWeapon()
    {
        for (int i = 0, l = addedParts.Count; i < l; i++)
        {
            if (addedParts[i].IsWeapon()) return true;
        }
        return false;
    }

    /// <summary>
    /// Builds a new list on each call from parts whose resource data has the given placement,
    /// keeping list order; no match gives an empty list.
    /// </summary>
    public List<Part> GetPartsByPlacement(ePartPlacement placement)
    {
        var o = new List<Part>();

        for (int i = 0, l = parts.Count; i < l; i++)
        {
            if (parts[i].resourceData.PartPlacement == placement)
                o.Add(parts[i]);
        }

        return o;
    }

    /// <summary>
    /// Sets current and maximum fuel to the same value, so the run starts with a full tank of that
    /// size.
    /// </summary>
    public void SetTutorialFuel(int fuel)
    {
        this.actFuel = fuel;
        maxFuel = fuel;
    }

    /// <summary>
    /// Time of the previous normal or fat zombie hit, used to count hits that come close together.
    /// </summary>
    private float lastTimeZombieHit = 0;
    private int zombiesHitInARow = 0;
    /// <summary>
    /// Dispatches one road-object collision by type. Every call first counts a HitObject mission
    /// event. Zombie types add a kill, score a jump kill when airborne or a normal kill when
    /// grounded, and count missions and achievements. Obstacles change armor and slow the vehicle
    /// only outside beast mode and when vehiclePhysics.CanLoseLife() allows. Pickups apply their
    /// bonus with an effect and sound. Types with no case do nothing beyond the first mission
    /// event.
    /// </summary>
    public void OnCollideRoadObject(RoadObject.eRoadObjectType type)
    {
        MissionSystem.OnEvent(Mission.eType.HitObject, 1);
        switch (type)
        {
            case RoadObject.eRoadObjectType.zombie_normal:

                lastHitZombie = transform.position.z;

                // Hits less than 0.5 s apart grow the streak, otherwise it restarts at 1; hits at
                // 10.0, 10.3 and 10.7 s give 1, 2, 3, and a hit at 11.3 s resets it to 1.
                if (Time.time - lastTimeZombieHit < 0.5f)
                    zombiesHitInARow++;
                else
                    zombiesHitInARow = 1;
                lastTimeZombieHit = Time.time;

                GameLogic.Instance.AddKill(1);



                if (vehiclePhysics != null && !vehiclePhysics.IsGrounded)
                {
                    ScoreManager.Instance.OnZombieJumped ();
                }
                else
                {
                    ScoreManager.Instance.OnZombieKilled();
                }
					
                MissionSystem.OnEvent(Mission.eType.HitZombies, 1);
                // A zombie hit sends -1 to the DontHitZombie mission, against the distance Update
                // reports for it.
                MissionSystem.OnEvent(Mission.eType.DontHitZombie, -1);
                GameLogic.Instance.AddAchievementProgress(eAchievement.Kill_Zombie_Level1, 1);
                GameLogic.Instance.AddAchievementProgress(eAchievement.Kill_Zombie_Level2, 1);
                GameLogic.Instance.AddAchievementProgress(eAchievement.Kill_Zombie_Level3, 1);
                
                // In beast mode a normal zombie changes no armor, no slowdown and no beast-mode
                // progress.
                if (!vehiclePhysics.IsInBeastMode)
                {
                    // Armor is not changed in turret or challenge mode. Otherwise, if armor is at
                    // or below zero after the change, the death is recorded as a zombie-hit death.
                    if (new List<eLevelMode>() { eLevelMode.turret, eLevelMode.challenge }.Contains(GameLogic.Instance.gameMode.LevelMode) == false)
                    {
                        GameLogic.Instance.AddArmor(GameDatas.GL_ADDARMOR_HIT_NORMAL_ZOMBIE);
                        if (_actualArmor <= 0)
                            diedInZombieHit = true;
                    }

                    // The second argument differs by type: 0.03 here, 0.3 for fat zombies and
                    // jumpers, 0.75 for strikers and several heavy roadblocks, down to 0.45 for
                    // barrels and landmines.
                    vehiclePhysics.Slowdown(type, 0.03f);
                    vehiclePhysics.AddBeastModeProgress(GameDatas.GL_ADDBEASTMODE_HIT_ZOMBI_NORMAL, transform.position);
                }
                break;

            case RoadObject.eRoadObjectType.zombie_fat:

                lastHitZombie = transform.position.z;

                if (Time.time - lastTimeZombieHit < 0.5f)
                    zombiesHitInARow++;
                else
                    zombiesHitInARow = 1;
                lastTimeZombieHit = Time.time;

                GameLogic.Instance.AddKill(1);

                if (vehiclePhysics != null && !vehiclePhysics.IsGrounded)
                {
                    ScoreManager.Instance.OnZombieJumped();
                }
                else
                {
                    ScoreManager.Instance.OnZombieKilled();
                }
					
                MissionSystem.OnEvent(Mission.eType.HitZombies, 1);
                MissionSystem.OnEvent(Mission.eType.DontHitZombie, -1);
                // Fat zombies count toward the beast-mode mission and the crusher achievements on
                // top of the general zombie ones; unlike normal zombies, their armor change has no
                // level-mode exemption.
                if (vehiclePhysics.IsInBeastMode)
                {
                    MissionSystem.OnEvent(Mission.eType.HitFatZombiesInBeastMode, 1);
                }
                GameLogic.Instance.AddAchievementProgress(eAchievement.Kill_Zombie_Level1, 1);
                GameLogic.Instance.AddAchievementProgress(eAchievement.Kill_Zombie_Level2, 1);
                GameLogic.Instance.AddAchievementProgress(eAchievement.Kill_Zombie_Level3, 1);
                GameLogic.Instance.AddAchievementProgress(eAchievement.KillCrusher_Level1, 1);
                GameLogic.Instance.AddAchievementProgress(eAchievement.KillCrusher_Level2, 1);
                GameLogic.Instance.AddAchievementProgress(eAchievement.KillCrusher_Level3, 1);
                if (!vehiclePhysics.IsInBeastMode)
                {
                    GameLogic.Instance.AddArmor(GameDatas.GL_ADDARMOR_HIT_FAT_ZOMBIE);

                    vehiclePhysics.Slowdown(type, 0.3f);
                    vehiclePhysics.AddBeastModeProgress(GameDatas.GL_ADDBEASTMODE_HIT_ZOMBI_FAT, transform.position);

                    // The crusher particle and the hit sound play only outside beast mode,
                    // together with the armor change and the slowdown.
                    vehicleEffects.PlayCrusherHitParticle();
                    SoundManager.Instance.PlayRandom3D(SoundManager.eSoundClip3D.fx_Game_Hit_Car_01, transform.position);
                }
                break;

            case RoadObject.eRoadObjectType.zombie_jumper:
                
                // Jumpers do not update the hit streak, and they change no armor in any mode.
                lastHitZombie = transform.position.z;

                GameLogic.Instance.AddKill(1);

                if (vehiclePhysics != null && !vehiclePhysics.IsGrounded)
                {
                    ScoreManager.Instance.OnZombieJumped();
                }
                else
                {
                    ScoreManager.Instance.OnZombieKilled();
                }
					
                MissionSystem.OnEvent(Mission.eType.HitZombies, 1);
                MissionSystem.OnEvent(Mission.eType.HitJumpers, 1);
                MissionSystem.OnEvent(Mission.eType.DontHitZombie, -1);
                GameLogic.Instance.AddAchievementProgress(eAchievement.Kill_Zombie_Level1, 1);
                GameLogic.Instance.AddAchievementProgress(eAchievement.Kill_Zombie_Level2, 1);
                GameLogic.Instance.AddAchievementProgress(eAchievement.Kill_Zombie_Level3, 1);

                if (vehiclePhysics.IsInBeastMode)
                {
                    MissionSystem.OnEvent(Mission.eType.HitJumpersInBeastMode, 1);
                }
                if (!vehiclePhysics.IsInBeastMode)
                {
                    vehiclePhysics.Slowdown(type, 0.3f);
                    vehiclePhysics.AddBeastModeProgress(GameDatas.GL_ADDBEASTMODE_HIT_ZOMBI_JUMPER, transform.position);
                }
                break;

            case RoadObject.eRoadObjectType.zombie_striker:
                
                // The flame is parented to the vehicle so it follows it; strikers, barrels and
                // landmines all write strikerHitFlame, so it keeps only the latest one.
                strikerHitFlame = ParticleManager.Instance.CreateParticle(eParticle.FireCarAfterStriker, transform.position, transform.rotation);
                if (strikerHitFlame != null)
                {
                    strikerHitFlame.transform.parent = transform;
                }

                lastHitZombie = transform.position.z;

                GameLogic.Instance.AddKill(1);

                if (vehiclePhysics != null && !vehiclePhysics.IsGrounded)
                {
                    ScoreManager.Instance.OnZombieJumped();
                }
                else
                {
                    ScoreManager.Instance.OnZombieKilled();
                }
					
                MissionSystem.OnEvent(Mission.eType.HitZombies, 1);
                MissionSystem.OnEvent(Mission.eType.DontHitZombie, -1);
                if (vehiclePhysics.IsInBeastMode)
                {
                    MissionSystem.OnEvent(Mission.eType.HitStrikersInBeastMode, 1);
                }
                // Strikers advance only the striker achievements, not the general zombie-kill
                // ones.
                GameLogic.Instance.AddAchievementProgress(eAchievement.KillStriker_Level1, 1);
                GameLogic.Instance.AddAchievementProgress(eAchievement.KillStriker_Level2, 1);
                GameLogic.Instance.AddAchievementProgress(eAchievement.KillStriker_Level3, 1);

                // Armor, slowdown and beast-mode progress all wait on the same two checks, so a
                // striker hit while CanLoseLife() is false still counts as a kill but costs
                // nothing.
                if (!vehiclePhysics.IsInBeastMode && vehiclePhysics.CanLoseLife())
                {
                    GameLogic.Instance.AddArmor(GameDatas.GL_ADDARMOR_HIT_STRIKER);
                    vehiclePhysics.Slowdown(type, 0.75f);
                    vehiclePhysics.AddBeastModeProgress(GameDatas.GL_ADDBEASTMODE_HIT_ZOMBI_STRIKER, transform.position);
                }
                break;

            case RoadObject.eRoadObjectType.roadblock_bigcar:
                if (!vehiclePhysics.IsInBeastMode && vehiclePhysics.CanLoseLife())
                {
                    GameLogic.Instance.AddArmor(GameDatas.GL_ADDARMOR_HIT_BIG_CAR);
                    vehiclePhysics.Slowdown(type, 0.75f);
                }
                break;

            // All bus, truck, school-bus halves and ordinary cars share one armor constant and a
            // 0.67 slowdown.
            case RoadObject.eRoadObjectType.roadblock_bus_half_front:
            case RoadObject.eRoadObjectType.roadblock_bus_half_back:
            case RoadObject.eRoadObjectType.roadblock_truck_half_front:
            case RoadObject.eRoadObjectType.roadblock_truck_half_back:
            case RoadObject.eRoadObjectType.roadblock_schoolbus_half_front:
            case RoadObject.eRoadObjectType.roadblock_schoolbus_half_back:
            case RoadObject.eRoadObjectType.roadblock_car:
                if (!vehiclePhysics.IsInBeastMode && vehiclePhysics.CanLoseLife())
                {
                    GameLogic.Instance.AddArmor(GameDatas.GL_ADDARMOR_HIT_CAR);
                    vehiclePhysics.Slowdown(type, 0.67f);
                }
                break;

            case RoadObject.eRoadObjectType.roadblock_explodingcar:
                if (!vehiclePhysics.IsInBeastMode && vehiclePhysics.CanLoseLife())
                {
                    GameLogic.Instance.AddArmor(GameDatas.GL_ADDARMOR_HIT_EXPLODING_CAR);
                    vehiclePhysics.Slowdown(type, 0.75f);
                }
                break;

            case RoadObject.eRoadObjectType.explodable_car:
                if (!vehiclePhysics.IsInBeastMode && vehiclePhysics.CanLoseLife())
                {
                    GameLogic.Instance.AddArmor(GameDatas.GL_ADDARMOR_HIT_EXPLODABLE_CAR);
                    vehiclePhysics.Slowdown(type, 0.75f);
                }
                break;

            case RoadObject.eRoadObjectType.roadblock_garbage_container:
            case RoadObject.eRoadObjectType.roadblock_brick:
                if (!vehiclePhysics.IsInBeastMode && vehiclePhysics.CanLoseLife())
                {
                    GameLogic.Instance.AddArmor(GameDatas.GL_ADDARMOR_HIT_BRICK);
                    vehiclePhysics.Slowdown(type, 0.52f);
                }
                break;

            case RoadObject.eRoadObjectType.roadblock_brick_hard:
                if (!vehiclePhysics.IsInBeastMode && vehiclePhysics.CanLoseLife())
                {
                    GameLogic.Instance.AddArmor(GameDatas.GL_ADDARMOR_HIT_BRICK_HARD);
                    vehiclePhysics.Slowdown(type, 0.52f);
                }
                break;

            case RoadObject.eRoadObjectType.roadblock_bigrock:
                if (!vehiclePhysics.IsInBeastMode && vehiclePhysics.CanLoseLife())
                {
                    GameLogic.Instance.AddArmor(GameDatas.GL_ADDARMOR_HIT_BIG_ROCK);
                    vehiclePhysics.Slowdown(type, 0.62f);
                }
                break;

            // Barrel mission events and the barrel counter are recorded even in beast mode; only
            // the armor change and slowdown are skipped there.
            case RoadObject.eRoadObjectType.barrel:

                strikerHitFlame = ParticleManager.Instance.CreateParticle(eParticle.FireCarAfterStriker, transform.position, transform.rotation);
                if (strikerHitFlame != null)
                {
                    strikerHitFlame.transform.parent = transform;
                }

                if (vehiclePhysics.IsInBeastMode)
                {
                    MissionSystem.OnEvent(Mission.eType.HitBarrelsInBeastMode, 1);
                }
                MissionSystem.OnEvent(Mission.eType.HitBarrels, 1);
                GameLogic.Instance.AddBarrelsHit();

                if (!vehiclePhysics.IsInBeastMode && vehiclePhysics.CanLoseLife())
                {
                    GameLogic.Instance.AddArmor(GameDatas.GL_ADDARMOR_HIT_BARREL);
                    vehiclePhysics.Slowdown(type, 0.45f);
                }
                break;

            // A landmine always spawns the flame but sends no mission event; its armor change and
            // slowdown follow the usual beast-mode and CanLoseLife checks.
            case RoadObject.eRoadObjectType.landmine:
                strikerHitFlame = ParticleManager.Instance.CreateParticle(eParticle.FireCarAfterStriker, transform.position, transform.rotation);
                if (strikerHitFlame != null)
                {
                    strikerHitFlame.transform.parent = transform;
                }

                if (!vehiclePhysics.IsInBeastMode && vehiclePhysics.CanLoseLife())
                {
                    GameLogic.Instance.AddArmor(GameDatas.GL_ADDARMOR_HIT_LANDMINE);
                    vehiclePhysics.Slowdown(type, 0.45f);
                }
                break;

            case RoadObject.eRoadObjectType.powerup_fuel:
                // With an empty tank while needDriveTrough is set, the method returns at once: no
                // fuel, missions, effect or sound. Otherwise an empty tank also scores a
                // last-moment fuel pickup before the fuel is added.
                if (_actualFuel <= 0)
                {
                    if (vehiclePhysics.needDriveTrough)
                        return;
                    ScoreManager.Instance.OnFuelPickupOverTime();
                }

                GameLogic.Instance.AddFuel(GameDatas.GL_ADDFUEL_POWERUP);
                MissionSystem.OnEvent(Mission.eType.PickupPowerUpXTimes, 1);
                MissionSystem.OnEvent(Mission.eType.PickupFuelXTimes, 1);
                vehicleEffects.PlayPowerupEffect(RoadObject.eRoadObjectType.powerup_fuel);
                SoundManager.Instance.Play3D(SoundManager.eSoundClip3D.fx_PowerUp, transform.position);
                break;

            case RoadObject.eRoadObjectType.powerup_repairkit:
                // Checked before AddArmor, so it sees the armor level from before the pickup.
                if(_actualArmor < 10)
                {
                    ScoreManager.Instance.OnLastArmorPickup();
                }

                GameLogic.Instance.AddArmor(GameDatas.GL_ADDARMOR_POWERUP);
                MissionSystem.OnEvent(Mission.eType.PickupPowerUpXTimes, 1);
                MissionSystem.OnEvent(Mission.eType.PickupArmorsXTimes, 1);
                vehicleEffects.PlayPowerupEffect(RoadObject.eRoadObjectType.powerup_repairkit);
                SoundManager.Instance.Play3D(SoundManager.eSoundClip3D.fx_PowerUp, transform.position);
                break;

            case RoadObject.eRoadObjectType.powerup_nitro:

                // With fuel left, nitro only adds beast-mode progress. Out of fuel, and unless
                // needDriveTrough stops it early, it fills beast mode with 100, lifts fuel and
                // armor to 1 when they are at or below zero, and asks GameLogic to revive.
                if (!vehiclePhysics.isOutOfFuel)
                {
                    vehiclePhysics.AddBeastModeProgress(GameDatas.GL_ADDBEASTMODE_POWERUP, transform.position);
                }
                else
                {
                    if (vehiclePhysics.needDriveTrough)
                        return;
                    vehiclePhysics.AddBeastModeProgress(100f, transform.position, true);
                    if (_actualFuel <= 0) _actualFuel = 1;
                    if (_actualArmor <= 0) _actualArmor = 1;
                    GameLogic.Instance.ReviveAfterDie();

                    ScoreManager.Instance.OnBeastPickupOverTime();
                }
                MissionSystem.OnEvent(Mission.eType.PickupPowerUpXTimes, 1);
                MissionSystem.OnEvent(Mission.eType.PickupBeastModeXTimes, 1);
                vehicleEffects.PlayPowerupEffect(RoadObject.eRoadObjectType.powerup_nitro);
                SoundManager.Instance.Play3D(SoundManager.eSoundClip3D.fx_PowerUp, transform.position);
                break;

            case RoadObject.eRoadObjectType.powerup_ammo:
                // Every equipped weapon gets the same number of magazines; with no weapons only
                // the mission events, effect and sound happen.
                foreach (var item in equipedWeapons)
                {
                    item.AddMagazine(GameDatas.GL_ADDAMMO_POWERUP);
                }
                MissionSystem.OnEvent(Mission.eType.PickupPowerUpXTimes, 1);
                MissionSystem.OnEvent(Mission.eType.PickupWeaponXTimes, 1);
                vehicleEffects.PlayPowerupEffect(RoadObject.eRoadObjectType.powerup_ammo);
                SoundManager.Instance.Play3D(SoundManager.eSoundClip3D.fx_PowerUp, transform.position);
                break;

            case RoadObject.eRoadObjectType.supply_crate:
                GameLogic.Instance.PickupSupplyCrate();
                MissionSystem.OnEvent(Mission.eType.PickupPowerUpXTimes, 1);
                SoundManager.Instance.Play3D(SoundManager.eSoundClip3D.fx_Game_Crate_Pickup, transform.position);
                vehicleEffects.PlayPowerupEffect(RoadObject.eRoadObjectType.supply_crate);
                break;

            case RoadObject.eRoadObjectType.powerup_coin:
                GameLogic.Instance.AddCoinCollected();
                MissionSystem.OnEvent(Mission.eType.PickupCoinsXTimes, 1);
                SoundManager.Instance.Play3D(SoundManager.eSoundClip3D.fx_Coin, transform.position);
                break;

			// Passes -99999 to AddArmor with no beast-mode or CanLoseLife check, drops the combo
			// and plays a car-hit sound at 25.
			case RoadObject.eRoadObjectType.death_trigger:
				GameLogic.Instance.AddArmor(-99999);
                GameLogic.Instance.LoseCombo(false);
                vehicleSound.CarHit(25);
				break;

            case RoadObject.eRoadObjectType.crater:	
                MissionSystem.OnEvent(Mission.eType.PickupSpecialObject, 1);
                break;

            // Reaching the turret finish counts the ReachTarget mission and moves the game to the
            // turretFinished state.
            case RoadObject.eRoadObjectType.turret_finish:
                MissionSystem.OnEvent(Mission.eType.ReachTarget, 1);
                GameLogic.Instance.ChangeState(GameLogic.eState.turretFinished);
                break;
        }
    }


    /// <summary>
    /// Linear search that returns the first part with the given ID, or null when none matches.
    /// </summary>
    public Part GetPart(int partID)
    {
        foreach (var part in parts)
        {
            if (part.resourceData.PartID == partID)
            {
                return part;
            }
        }

        return null;
    }

    /// <summary>
    /// Returns the live parts list itself, so callers that change it change the vehicle's list.
    /// </summary>
    public List<Part> GetAllPart()
    {
        return parts;
    }

    /// <summary>
    /// Turns off the effects object first, then every ParticleSystem object found under the
    /// vehicle.
    /// </summary>
    public void DisableAllParticles()
    {
        vehicleEffects.gameObject.SetActive(false);
        var particles = gameObject.GetComponentsInChildren<ParticleSystem>();
        foreach (var particle in particles)
        {
            particle.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Initialises the vehicle for the garage or a run. The part list is rebuilt before the model
    /// initialises, so the model sees the fresh parts. Opponents turn off model data saving
    /// beforehand. Outside the garage, fuel and armor start full from Parameters plus the pvp-only
    /// VIP bonus, and the multipliers come from the same parameters. In the garage, physics is
    /// initialised but disabled and the rigidbody made kinematic without gravity, so the car stays
    /// still.
    /// </summary>
    public void Init(bool isGarage, DVehicle vsd, List<DPart> parts, bool isOpponent = false, int weaponID = 0)
    {
        dVehicle = vsd;
        // dVehicle is assigned before RefreshPartDatas and SetVehicleSaveData, which returns early
        // on null save data.
        RefreshPartDatas();

        SetVehicleSaveData(vsd);

        IsOpponent = isOpponent;
        
        if(isOpponent)
        {
            vehicleModel.NeedToSaveData = false;
        }

        vehicleModel.Init(this, parts, isGarage, isOpponent, weaponID);

        diedInZombieHit = false;

        if (!isGarage)
        {
            var vp = Parameters;
            _actualFuel = maxFuel = vp.getFuel() + GetVipFuelBonus();
            _actualArmor = maxArmor = vp.getArmor() + GetVipArmorBonus();

            // Bonuses are percentages: a cash bonus of 25 gives a multiplier of 1 + 25/100 = 1.25.
            _extraCashMultiplier = 1 + vp.GetCashBonus() / 100f;
            _extraScoreMultiplier = 1 + vp.GetScoreBonus() / 100f;
            _extraBeastModeTime = vp.GetRageDuration();
            _comboTimer = vp.GetComboTime();

            // init vehicle sound
            if (vehicleSound != null)
            {
                vehicleSound.Init(isOpponent);
            }

            // init vehicle effects
            if (vehicleEffects != null)
            {
                vehicleEffects.Init(this);
            }
        }
        else
        {
            if (GarageLogic.Instance != null && isOpponent == false)
            {
                GarageLogic.Instance.softShadow.mainTextureScale = garageShadowScale;
                // Centers the scaled shadow texture: a scale of (0.8, 0.6) gives an offset of
                // (0.1, 0.2), half the unused space on each axis.
                GarageLogic.Instance.softShadow.mainTextureOffset = new Vector2((1f - garageShadowScale.x) / 2f, (1f - garageShadowScale.y) / 2f);
            }

            if(vehicleEffects != null)
            {
                vehicleEffects.GarageMode(this);
            }
        }

        // Physics is fetched and initialised after the model, sound and effects, and before the
        // garage-only rigidbody changes below.
        vehiclePhysics = GetComponent<VehiclePhysics>();
        vehiclePhysics.Init(this, isGarage);

        if (isGarage)
        {
            vehiclePhysics.enabled = false;
            var rb = GetComponent<Rigidbody>();
            rb.useGravity = false;
            rb.isKinematic = true;
        }

        timeWithGrabbers = 0;
        timeWithoutGrabbers = 0;
    }

    /// <summary>
    /// Does nothing when the save data or vehicleModel is null. The model is pointed at this
    /// vehicle only while AdminTool.AddVehicleSaveDataToBulk runs, then given back the vehicle it
    /// held before.
    /// </summary>
    public void SetVehicleSaveData(DVehicle vsd)
    {
        if (vsd == null || vehicleModel == null) return;

        dVehicle = vsd;
        Vehicle myCopy = vehicleModel.GetVehicle();
        vehicleModel.SetVehicle(this);

        AdminTool.Instance.AddVehicleSaveDataToBulk(this);

        vehicleModel.SetVehicle(myCopy);
    }

	/// <summary>
	/// Gives a bonus only when a level mode is active and it is pvp; in the garage, or with no
	/// GameLogic or game mode, it returns 0.
	/// </summary>
	public float GetVipFuelBonus()
	{
		if (GameLogic.Instance != null && GameLogic.Instance.gameMode != null && GameLogic.Instance.gameMode.LevelMode == eLevelMode.pvp)
		{
			return VIPSystem.Instance.FuelBonus;
		}
		return 0f;
	}

	/// <summary>
	/// Same pvp-only rule as GetVipFuelBonus, for armor.
	/// </summary>
	public float GetVipArmorBonus()
	{
		if (GameLogic.Instance != null && GameLogic.Instance.gameMode != null && GameLogic.Instance.gameMode.LevelMode == eLevelMode.pvp)
		{
			return VIPSystem.Instance.ArmorBonus;
		}
		return 0f;
	}

	/// <summary>
	/// Builds parts and stockParts again from the resource records for vehicleID. Each call adds
	/// one new "available_parts" child and one Part component per record on it. Ownership comes
	/// from the user's inventory, and parts whose ID is in stockPartIDs are flagged and also listed
	/// as stock.
	/// </summary>
	public void RefreshPartDatas()
	{
		var res = PartResourceData.GetPartResourcesDatasByVehicleID(vehicleID);
		parts = new List<Part> ();
		stockParts = new List<Part>();
		parts.Clear();
		stockParts.Clear();
		var l = res.Count;

		GameObject go = new GameObject("available_parts");
		go.transform.parent = transform;

		for (int i = 0; i < l; i++)
		{
			Part p = go.AddComponent<Part>();
			p.resourceData = res[i];
			if (!parts.Contains(p))
			{
				p.SetOwned(User.Me.Inventory.HasPart(vehicleID, p.resourceData.PartID));
				parts.Add(p);

				if(stockPartIDs.Contains(p.resourceData.PartID) && !stockParts.Contains(p))
				{
					p.IsStockPart = true;
					stockParts.Add(p);
				}
			}
		}
	}

    /// <summary>
    /// Only fuel and armor deaths add the given fuel and armor; any other state only resumes.
    /// Time.timeScale returns to 1 before physics revives, so the game runs again even if it was
    /// paused or slowed.
    /// </summary>
    public void Revive(GameLogic.eState deathType, int fuel, int armor)
	{
	    switch(deathType)
	    {
		    case GameLogic.eState.endedFuel:
		    case GameLogic.eState.endedArmor:
			    _actualFuel += fuel;
			    _actualArmor += armor;
			    break;
	    }
	    Time.timeScale = 1;

        vehiclePhysics.Revive();
	}

	#region weapons

	/// <summary>
	/// Replaces equipedWeapons with the Weapon found under each weapon part in addedParts, in list
	/// order, so the first weapon part becomes index 0. Save data and ammo come from the inventory,
	/// and starterMagazines records the ammo count at equip time.
	/// </summary>
	public void InitWeapons()
	{
		equipedWeapons = new List<Weapon>();

		foreach (var p in addedParts)
		{
			if(p.IsWeapon())
			{
				Weapon w = p.GetComponentInChildren<Weapon>();
                w.dWeapon = User.Me.Inventory.GetWeaponSaveData(p.resourceData.PartID);
                w.magazines = User.Me.Inventory.GetAmmo(p.resourceData.PartID);
                w.starterMagazines = w.magazines;
				w.Init();
				equipedWeapons.Add(w);
			}
		}
	}

    /// <summary>
    /// Rebuilds the weapon list the same way InitWeapons does.
    /// </summary>
    public void RefreshWeaponDatas()
    {
        InitWeapons();
    }

    /// <summary>
    /// Counts a UseWeapon mission event except in turret mode or with no active game mode, then
    /// pulls the trigger on every equipped weapon.
    /// </summary>
    public void FireWeapons()
    {
        if (GameLogic.Instance != null && GameLogic.Instance.gameMode != null && GameLogic.Instance.gameMode.LevelMode != eLevelMode.turret)
        {
            MissionSystem.OnEvent(Mission.eType.UseWeapon, 1);
        }

        foreach (var w in equipedWeapons)
        {
            w.PullTrigger();
        }
    }

    public void StopWeapons()
    {
        foreach (var w in equipedWeapons)
        {
            w.ReleaseTrigger();
        }
    }

    /// <summary>
    /// Restarts the cooldown only for weapons whose cooldown has finished and that are not fully
    /// loaded.
    /// </summary>
    public void ReloadWeapons()
    {
        foreach (var w in equipedWeapons)
        {
            if (w.Cooldown <= 0 && !w.IsFullyLoaded) w.ResetCooldown();
        }
    }

    public Weapon GetEquipedWeapon()
    {
        return equipedWeapons.Count > 0 ? equipedWeapons[0] : null;
    }

    /// <summary>
    /// Looks only at the first weapon: it needs a cooldown of exactly 0 and at least one magazine;
    /// no weapons gives false.
    /// </summary>
    public bool IsWeaponEnabledToShoot()
    {
        return equipedWeapons.Count > 0 && (equipedWeapons[0].Cooldown == 0 && equipedWeapons[0].magazines > 0);
    }

	#endregion

	#region turret_mode

	/// <summary>
	/// Prepares turret mode from one weapon's save data: the model sets up that part, then only the
	/// first weapon part in addedParts is equipped, with the given data instead of the inventory's
	/// but with inventory ammo. Every non-weapon part is then removed and its object destroyed.
	/// </summary>
	public void InitTurretMode(DWeapon wsd)
	{
		var res = PartResourceData.GetPartResourcesDataByPartID(wsd.PartID);

		vehicleModel.SetUpPart(res);

		equipedWeapons.Clear();

		foreach (Part p in addedParts)
		{
			if(p.IsWeapon())
			{
				Weapon w = p.GetComponentInChildren<Weapon>();
				w.dWeapon = wsd;
	            w.magazines = User.Me.Inventory.GetAmmo(p.resourceData.PartID);
				w.starterMagazines = w.magazines;
                w.Init();
				equipedWeapons.Add(w);
				break;
			}
		}

        // The index moves on only when a part is kept, because Remove shifts the next part into
        // the current slot.
        for (int i = 0; i < addedParts.Count; )
        {
            var p = addedParts[i];
            if (p.resourceData.IsWeapon())
            {
                i++;
                continue;
            }
            addedParts.Remove(p);
            GameObject.Destroy(p.gameObject);
        }
	}

	#endregion

	/// <summary>
	/// With a connected zombie, treats it as RoadObject_ZombieNormal and asks it to detach, passing
	/// false.
	/// </summary>
	public void RemoveHangingZombie()
	{
		if (connectedZombie != null) 
		{
			((RoadObject_ZombieNormal)connectedZombie).RemoveHangingFromVehicle(false);
		}
	}

	/// <summary>
	/// Hands removal of jumpers to the vehicle model, passing onhit through.
	/// </summary>
	public void RemoveJumpers (bool onhit = true)
	{
		vehicleModel.RemoveJumpers(onhit);
	}

	private ZParticle strikerHitFlame;
	/// <summary>
	/// Deactivates only the flame stored last; earlier flames replaced in strikerHitFlame are not
	/// reached here.
	/// </summary>
	public void RemoveStrikerHitFlame()
	{
		if(strikerHitFlame != null)
		{
			strikerHitFlame.Deactivate();
		}
	}

    public void SetOnFire(bool b = true)
    {
        vehicleEffects.SetOnFire(b);
    }

    /// <summary>
    /// Every frame the distance since the last zombie hit is truncated to whole units; when it is a
    /// multiple of ten, including 0 right after a hit, it goes to the DontHitZombie mission.
    /// Several frames in a row can share the same value, and each sends the event.
    /// </summary>
    void Update()
    {
		int dist = (int)(transform.position.z - lastHitZombie);
		if (dist % 10 == 0) 
			MissionSystem.OnEvent(Mission.eType.DontHitZombie, dist, false);

        if (GameLogic.Instance != null && GameLogic.Instance.gameMode.levelID == 20004 && GameLogic.Instance.State == GameLogic.eState.inprogress)
        {
            if (vehicleModel.zombieSlots[0].GetZombie() != null || vehicleModel.zombieSlots[1].GetZombie() != null)
            {
                timeWithGrabbers += Time.deltaTime;
            }
            else
            {
                timeWithoutGrabbers += Time.deltaTime;
            }
        }
    }

    void OnGUI()
    {
        // On that one level, draws a slider with a = (10w - g) / (g + 10w), where g and w are the
        // seconds with and without grabbers; g = 2 and w = 1 give 8 / 12 ≈ 0.67.
        if(GameLogic.Instance != null && GameLogic.Instance.gameMode.levelID == 20004)
        {
            float m = 10f;
            float total = timeWithGrabbers + timeWithoutGrabbers * m;
            float avg = timeWithoutGrabbers * m - timeWithGrabbers;
            float a = avg / total;
            GUI.HorizontalSlider(new Rect(Screen.width / 2 - 300, 50, 600, 100), a, 0, 1);
        }
    }

    /// <summary>
    /// Opponents skip this. For the player, the collided object's parent is checked for a Road, and
    /// the wheel smokes change only when its type differs from the current one.
    /// </summary>
    void OnCollisionEnter(Collision other)
	{
		if (IsOpponent) return;
        
        if(other.gameObject.transform.parent != null)
        {
            Road r = other.gameObject.transform.parent.GetComponent<Road>();
            if(r != null)
            {
                if(currentRoadType != r.type)
                {
                    OnCurrentRoadTypeChanged(r.type);
                }
            }
        }
	}

    /// <summary>
    /// Starts at MAX, so the first road touched always counts as a change.
    /// </summary>
    private Road.eType currentRoadType = Road.eType.MAX;
    /// <summary>
    /// Records the new road type, clears the existing wheel smokes, and adds a new smoke to each
    /// wheel with negative local z; the side is -1 for negative local x and 1 otherwise.
    /// </summary>
    private void OnCurrentRoadTypeChanged(Road.eType newType)
    {
        currentRoadType = newType;

        this.vehicleEffects.DontClearWheelSmokes = false;
        this.vehicleEffects.ClearWheelSmokes();

        foreach(var w in vehicleModel.wheels)
        {
            if(w.localPosition.z < 0)
            {
                this.vehicleEffects.AddWheelSmoke(w, w.localPosition.x < 0 ? -1 : 1, this.currentRoadType);
            }
        }
    }

    /// <summary>
    /// Loads a buy-effect animation named after the part's prefab file with "_BuyFX" added, so
    /// "Parts/Bumper_A.prefab" gives "Bumper_A_BuyFX". If none is found it logs an error and
    /// returns before any sound.
    /// </summary>
    public void PlayPartBuyFx(Part part)
    {
        Animation fx = null;

        if (part.resourceData.PrefabName != null && part.resourceData.PrefabName != (string.Empty))
            fx = Resources.Load<Animation>(Path.GetFileNameWithoutExtension(part.resourceData.PrefabName) + "_BuyFX");

        if(fx == null)
        {
            Debug.LogError("NOT FOUND BUY FX FOR PART: " + part.resourceData.PartID);
            return;
        }

        // The purchase sound is delayed 0.85 s while the effect starts at once.
        Util.CallWithDelay(.85f, ()=>
            {
                SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Buy_Parts_Fx_01);
            });

        // One copy of the effect goes on each part dummy with the part's placement, reset to the
        // dummy's local origin, rotation and scale, plays "Car_BuyParts" and is destroyed after 2
        // s.
        for (int i = 0; i < vehicleModel.partDummies.Length; i++)
        {
            if(vehicleModel.partDummies[i].placement == part.resourceData.PartPlacement)
            {
                Animation a = GameObject.Instantiate(fx, vehicleModel.partDummies[i].transform);
                
                a.transform.localPosition = Vector3.zero;
                a.transform.localRotation = Quaternion.identity;
                a.transform.localScale = Vector3.one;

                a.Play("Car_BuyParts");

                Destroy(a.gameObject, 2);
            }
        }
    }
}
