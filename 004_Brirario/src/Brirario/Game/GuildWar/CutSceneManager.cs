/*
 * Drives a scripted guild-war cut scene on the object it sits on. Init finds the child cars,
 * camera rig, pattern and effects, turns this object's animation clips into CutScene entries, and
 * picks one clip for each entry of the battle's ordered scene list. PlayIdle loops an idle clip
 * during the intro state. PlayAnimations then queues random camera clips long enough to cover all
 * scenes and crossfades through the picked scenes, passing each scene's data to a callback. Update
 * keeps the rig moving forward, and SlowdownCam hands over a camera that glides forward at a
 * decaying speed.
 */
using Brirario.Helpers;
using DradeLix.Enums;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


namespace Brirario.Game.GuildWar
{
    public class CutSceneManager : MonoBehaviour
    {
        [Header("CutScene Settings")]
        public CutSceneSettings                     settings;

        /// <summary>
        /// Filled by FindKeyGameObjects from child names, which is why they are hidden from the
        /// Inspector instead of being set there.
        /// </summary>
        [HideInInspector] public GameObject             goCarA;
        [HideInInspector] public GameObject             goCarB;
        [HideInInspector] public GameObject             goCam;
        [HideInInspector] public RoadObjectPattern      roadObjectPattern;
        [HideInInspector] public ParticleSystem         ps_CarShot;
        [HideInInspector] public ParticleSystem         ps_GroundShot;


        /// <summary>
        /// Camera handed over by SlowdownCam; while it is null, Update moves only this rig.
        /// </summary>
        Transform                                   _cam                 = null;
        List<AnimationClip>                         lst_CamAnims         = new List<AnimationClip>();
        List<CutScene>                              lst_CutScenes        = new List<CutScene>();
        /// <summary>
        /// Starting speed for the slowed camera, copied from settings in Init and then lowered each
        /// frame by Update; Init is the only place that restores it.
        /// </summary>
        float                                       speed                = 1f;





        public void Init()
        {
            // FindKeyGameObjects must run before ReadUpCameraAnimations, which reads goCam, and
            // AssignTypeToAnimations runs before CompileScenes, which looks scenes up by ID
            // through CutScene.
            AssignTypeToAnimations();
            FindKeyGameObjects();
            ReadUpCameraAnimations();
            CompileScenes(GuildManager.gameMode.BattleInfo.scenesOrdered);

            speed = settings.Speed;
        }

        public IEnumerator PlayIdle()
        {
            CutScene sceneIdle = CutScene.GetRandomCutSceneByID(eCutScene.IDLE);
            Animation anim = GetComponent<Animation>();

            // The idle scene is picked once, and the same clip restarts after each clip length
            // until the state leaves guildintro; the state is checked only between plays, so the
            // exit can lag by up to one clip.
            while(GameLogic.Instance.State == GameLogic.eState.guildintro)
            {
                float delay = sceneIdle.Clip.length;

                anim.Stop();
                anim.Play(sceneIdle.Clip.name);
                yield return new WaitForSeconds(delay);
            }
        }

        public IEnumerator PlayAnimations(Action<CutSceneData> onCutSceneStarted)
        {
            // Camera clips are only queued here and not waited on, so they run alongside the
            // scenes the coroutine then steps through.
            PlayCameraAnimations();
            yield return PlayCutScenesInOrder(onCutSceneStarted);
        }

        void PlayCameraAnimations()
        {
            Animation camAnim = goCam.GetComponent<Animation>();

            float totalEventTime = 0;
            foreach(CutScene sc in lst_CutScenes)
            {
                totalEventTime += sc.Clip.length;
            }

            float cameraTime = 0f;
            // Random clips are queued until their summed length reaches the scene total, so the
            // camera usually overruns: for 10 s of scenes and 4 s camera clips, three clips (12 s)
            // are queued.
            while(cameraTime < totalEventTime)
            {
                AnimationClip clip = lst_CamAnims[UnityEngine.Random.Range(0, lst_CamAnims.Count)];

                cameraTime += clip.length;
                camAnim.CrossFadeQueued(clip.name);
            }

            CameraLogic.Instance.mainCamera.fieldOfView = settings.CameraFOV;
        }

        IEnumerator PlayCutScenesInOrder(Action<CutSceneData> onCutSceneStarted)
        {
            CutScene sceneIdle = CutScene.GetRandomCutSceneByID(eCutScene.IDLE);
            Animation anim = GetComponent<Animation>();
            // idx walks BattleInfo.scenesOrdered in step with lst_CutScenes, which holds because
            // CompileScenes built one scene per entry of that list in the same order.
            int idx = 0;

            foreach (CutScene scene in lst_CutScenes)
            {
                if (onCutSceneStarted != null)
                {
                    // The callback fires before the crossfade, so listeners get each scene's data
                    // as it begins.
                    onCutSceneStarted(GuildManager.gameMode.BattleInfo.scenesOrdered[idx]);
                }

                float sceneTime = scene.Clip.length;

                Debug.Log(scene.Clip.name);

                // Each scene fades in over 0.5 s and stops all other clips; the wait below is the
                // clip's full length, counted from this call.
                anim.CrossFade(scene.Clip.name, 0.5f, PlayMode.StopAll);


                idx++;
                yield return new WaitForSeconds(sceneTime);
            }

            // After the last scene the rig fades back to the idle clip picked at the start.
            anim.CrossFade(sceneIdle.Clip.name, 0.5f, PlayMode.StopAll);
        }

        void AssignTypeToAnimations()
        {
            Animation anim = base.gameObject.GetComponent<Animation>();

            CutScene.ClearUp();
            
            foreach (AnimationState state in anim)
            {
                var animname           = state.clip.name;
                // Clip names must contain "__"; the part after the first "__" must equal an
                // eCutScene name, so a clip named X__IDLE becomes an IDLE scene, and clips whose
                // part matches no enum value are skipped.
                string[] split         = animname.Split(new string[] { "__" }, StringSplitOptions.None);
                

                foreach (eCutScene scene in Enum.GetValues(typeof(eCutScene)))
                    if (scene.ToString() == split[1]) { new CutScene(scene, state.clip); break; }
            }
        }

        void ReadUpCameraAnimations()
        {
            Animation camAnim = goCam.GetComponent<Animation>();

            // Every clip on the camera's Animation becomes a candidate for the random picks in
            // PlayCameraAnimations.
            foreach (AnimationState state in camAnim)
                lst_CamAnims.Add(state.clip);
        }

        void FindKeyGameObjects()
        {
            // Children are looked up by name directly under this transform; if one is missing,
            // Find returns null and the .gameObject access throws.
            goCarA = transform.Find("Car_A").gameObject;
            goCarB = transform.Find("Car_B").gameObject;
            goCam = transform.Find("CameraParent").gameObject;
            roadObjectPattern = transform.Find("Pattern_Guild_War").gameObject.GetComponent<RoadObjectPattern>();
            ps_CarShot = transform.Find("VFX_Car_Hit_Bullett").gameObject.GetComponent<ParticleSystem>();
            ps_GroundShot = transform.Find("VFX_Bullet_Ground_Hit").gameObject.GetComponent<ParticleSystem>();
        }

        void CompileScenes(List<CutSceneData> actions)
        {
            // Replaces the list, so calling again drops earlier picks; the result has one scene
            // per input entry in input order.
            lst_CutScenes = new List<CutScene>();
            foreach (CutSceneData cSD in actions)
            {
                CutScene cs = CutScene.GetRandomCutSceneByID(cSD.CutSceneID);
                lst_CutScenes.Add(cs);
            }
        }

        public void PlayExplosionShake()
        {
            CameraLogic.Instance.Shake(CameraLogic.eShakeType.Explosion);
        }

        public void PlayHitShake()
        {
            CameraLogic.Instance.Shake(CameraLogic.eShakeType.CrusherLanded);

            // Car A reacts at once with a random value in 0.2–1, and car B follows after a random
            // 0.5–1.5 s delay with its own value.
            goCarA.GetComponentInChildren<VehicleSound>().CarHit(UnityEngine.Random.Range(0.2f, 1f));
            Util.CallWithDelay(UnityEngine.Random.Range(0.5f, 1.5f), () =>
            {
                // The delayed call can run after car B or its VehicleSound is gone, so both are
                // checked first.
                if (goCarB == null) return;
                var vehicleSound = goCarB.GetComponentInChildren<VehicleSound>();
                if (vehicleSound == null) return;
                vehicleSound.CarHit(UnityEngine.Random.Range(0.2f, 1f));
            });
        }

        public void SlowdownCam(Transform cam)
        {
            _cam = cam;
        }

        void Update()
        {
            // The rig moves along its local z at settings.Speed units per second on every frame,
            // whether or not a camera has been handed over.
            transform.Translate(new Vector3(0f, 0f, (Time.deltaTime * settings.Speed)));

            if (_cam != null)
            {
                _cam.Translate(new Vector3(0f, 0f, Time.deltaTime * speed));
                // Speed drops by 40 units per second and is clamped at zero, so from 20 the camera
                // stops after 0.5 s.
                speed = Math.Max(0f, speed - (Time.deltaTime * 40f)); 
            }
        }
    }
}
