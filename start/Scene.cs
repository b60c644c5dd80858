using EZCameraShake;
using HedgehogTeam.EasyTouch;
using SydaTia.Demo;
using SydaTia.Game;
using UnityEngine;
using UnityEngine.PostProcessing;

namespace Start
{
    /// <summary>
    /// The scenes as the engine loads them: objects get their inspector fields before they wake.
    /// </summary>
    public static class Scene
    {
        /// <summary>
        /// The game's scene. AppLoader comes last, so every other object is awake when it boots the game.
        /// </summary>
        public static void BuildGame()
        {
            EngineHost.BeginScene();

            GameObject gameplay = new GameObject("GameplayMgr");
            GameplayMgr gameplayMgr = gameplay.AddComponent<GameplayMgr>();
            gameplayMgr.trsRootEntity = Prefabs.Child(gameplay, "Entity").transform;
            gameplayMgr.trsRootEffect = Prefabs.Child(gameplay, "Effect").transform;

            GameObject materials = new GameObject("MaterialMgr");
            Prefabs.SetField(materials.AddComponent<MaterialMgr>(), "m_FloorMatNames", Prefabs.FloorMaterials.Clone());

            GameObject effects = new GameObject("EffectControl");
            EffectControl effectControl = effects.AddComponent<EffectControl>();
            GameObject aim = Prefabs.Child(effects, "AimLine");
            LineRenderer line = aim.AddComponent<LineRenderer>();
            line.positionCount = 2;
            aim.SetActive(false);
            Prefabs.SetField(effectControl, "m_LineDirection", line);

            // The camera rig looks down on the board from behind the ball.
            GameObject rig = new GameObject("GameCamMgr");
            rig.transform.position = new Vector3(0f, 10f, -8f);
            GameCamMgr camMgr = rig.AddComponent<GameCamMgr>();
            GameObject cam = Prefabs.Child(rig, "Camera");
            Camera camera = cam.AddComponent<Camera>();
            camera.orthographic = true;
            camera.orthographicSize = 8f;
            cam.AddComponent<CameraShaker>();
            Prefabs.SetField(camMgr, "m_PostCamEff", cam.AddComponent<PostProcessingBehaviour>());

            new GameObject("EasyTouch").AddComponent<EasyTouch>();
            new GameObject("AppLoader").AddComponent<AppLoader>();

            EngineHost.EndScene();
        }

        /// <summary>
        /// The demo scene: a TestMove body ("Mover") with its aim line, a HoleSucker ("Sucker") and a
        /// HoleStopper trigger ("Stopper"), off to the side of the game's board.
        /// </summary>
        public static void BuildDemo()
        {
            EngineHost.BeginScene();

            GameObject moverObject = new GameObject("Mover");
            moverObject.transform.position = new Vector3(20f, 0.35f, -3f);
            moverObject.AddComponent<SphereCollider>();
            Rigidbody body = moverObject.AddComponent<Rigidbody>();
            TestMove mover = moverObject.AddComponent<TestMove>();
            mover.rigidbody = body;
            GameObject line = new GameObject("DemoLine");
            mover.line = line.AddComponent<LineRenderer>();
            mover.line.positionCount = 2;

            GameObject suckerObject = new GameObject("Sucker");
            suckerObject.transform.position = new Vector3(20f, 0f, 4f);
            HoleSucker sucker = suckerObject.AddComponent<HoleSucker>();
            sucker.mover = body;

            GameObject stopperObject = Prefabs.Child(suckerObject, "Stopper");
            stopperObject.AddComponent<SphereCollider>().isTrigger = true;
            HoleStopper stopper = stopperObject.AddComponent<HoleStopper>();
            stopper.sucker = sucker;
            stopper.mover = mover;

            EngineHost.EndScene();
        }
    }
}
