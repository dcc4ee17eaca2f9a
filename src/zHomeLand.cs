/*
 * Runs the home scene. It lays out farm fields found as colliders named "Farm<n>", draws an 8×8
 * grid of plants on each unlocked field with GPU instancing, and shows up to two small auto
 * reapers per field that cut those plants. It also spawns wandering NPCs along waypoint groups and
 * routes taps on named colliders to UI screens or to the reaping stage. Fields are built lazily
 * from Update once the nested prefab is instanced, and each FieldBlock then advances its per-plant
 * animation states every frame. Handlers registered in Start refresh field lock signs and the host
 * reaper model, and CleanUp tears down the reapers, the model and those handlers.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class zHomeLand : zSceneMap {

    /// <summary>
    /// Plant prefab per farm, indexed by farmId - 1 and filled by the load callbacks in
    /// AssignField.
    /// </summary>
    GameObject[] mPrefabsRender;
    private const int plant_rows = 8;
    private const int plant_cols = 8;
    /// <summary>
    /// 64 plant slots per field. A FieldBlock's state array and the shared instancing matrix buffer
    /// are both this size.
    /// </summary>
    private const int all_plants = plant_rows * plant_cols;
    /// <summary>
    /// Home reapers are shrunk to 35%, and their move speed is scaled by the same factor so they
    /// cross the smaller field at a matching pace.
    /// </summary>
    private const float f_scale = 0.35f;

    private zModelViewModel mModel = new zModelViewModel();

    /// <summary>
    /// Plant grid extent on X and Z. AssignField overwrites both with 80% of each Farm collider's
    /// bounds. Because they are static, the last collider processed sets the size for every field.
    /// </summary>
    private static float _field_w = 1.6f;
    private static float _field_h = 1.6f;

    /// <summary>
    /// Size of the rectangle handed to each home reaper as its work range.
    /// </summary>
    private static float _field_w_reaper = 1.5f;
    private static float _field_h_reaper = 1.5f;

    /// <summary>
    /// Matrix buffer of all_plants entries shared by every FieldBlock. Each block refills it from
    /// index 0 and draws it in the same call, so its contents never need to survive between blocks.
    /// </summary>
    private static Matrix4x4[] mMatrixForOneKindPlans = null;


    /// <summary>
    /// FieldBlocks keyed by 1-based farm id. CleanUp sets this to null, and Update checks for that
    /// before drawing.
    /// </summary>
    Dictionary<int, FieldBlock> mFarmBlocks = new Dictionary<int, FieldBlock>();

    /// <summary>
    /// Field transforms indexed by farmId - 1. This stays null until AssignField gets past its
    /// instance check, which is how Update knows to retry.
    /// </summary>
    Transform[] mFieldsTransforms;

    /// <summary>
    /// Holds the event handler registrations made in Start so that CleanUp can dispose them
    /// together.
    /// </summary>
    zUtils.zCleaner mCleaner = new zUtils.zCleaner();

    /// <summary>
    /// One farm field: it owns the plant states of its grid, the home reapers shown on it and the
    /// lock sign, and it renders its own plants each frame.
    /// </summary>
    public class FieldBlock
    {
        /// <summary>
        /// Per-plant timer state. Elapse walks a fixed cycle: DYING for 0.2 s, then DEAD for 1 s,
        /// then BIRTH for 0.2 s, then NORMAL. NORMAL has duration 0 and only leaves through Cut.
        /// </summary>
        public class STATE
        {
            public enum ENUM
            {
                NORMAL,
                DYING,
                DEAD,
                BIRTH,
            }

            public ENUM state;
            public float duration;
            public float elapsed;

            public STATE()
            {
                state = ENUM.NORMAL;
                duration = elapsed = 0;
            }

            /// <summary>
            /// A duration at or below 0.0001 means an idle NORMAL plant, so nothing advances. A
            /// step happens once elapsed passes duration; elapsed then restarts at 0 and the
            /// overshoot is dropped, so there is at most one step per call.
            /// </summary>
            public void Elapse( float delta )
            {
                if( duration > 0.0001f )
                {
                    elapsed += delta;

                    if( elapsed > duration )
                    {
                        if( state == ENUM.DEAD )
                        {
                            state = ENUM.BIRTH;
                            elapsed = 0;
                            duration = 0.2f;
                        }
                        else if( state == ENUM.BIRTH )
                        {
                            state = ENUM.NORMAL;
                            elapsed = 0f;
                            duration = 0.0f;
                        }
                        else if( state == ENUM.DYING )
                        {
                            state = ENUM.DEAD;
                            elapsed = 0.0f;
                            duration = 1f;
                        }
                    }
                }
            }

            /// <summary>
            /// Restarts the cut cycle from the beginning even if the plant is already mid-cycle.
            /// </summary>
            public void Cut()
            {
                state = ENUM.DYING;
                elapsed = 0;
                duration = 0.2f;
            }
        }

        public Transform mTrans;
        public int mFarmId;
        GameObject mRenderTempl;
        STATE[] mStates;

        /// <summary>
        /// Home reapers on this field; every NORMAL plant position is tested against each of them
        /// each frame. CleanUp sets this to null.
        /// </summary>
        List<zReaperBase> mReapers = new List<zReaperBase>();

        /// <summary>
        /// Only auto slots 0 and 1 get a home reaper, whatever level the later slots have.
        /// </summary>
        const int MAX_DISPLAY_AUTO_IN_HOME = 2;

        /// <summary>
        /// Creates a zHomeReaper for each auto slot whose level is above 0 and whose index is below
        /// the display limit. The speed from user data is multiplied by f_scale, so 2.0 becomes
        /// 0.7. SetHomeLand gives each reaper the field transform, the shared work rectangle and
        /// its slot index.
        /// </summary>
        void TryInitReapersOnFarm()
        {
            zUserData.FarmData farm_info = zUserData.Instance.GetFarmData( mFarmId );

            for( int i = 0; i < farm_info.autos.Length; i++ )
            {
                if( farm_info.autos[ i ].lv > 0 )
                {
                    if( i < MAX_DISPLAY_AUTO_IN_HOME )
                    {
                        float move_speed;
                        zUserData.Instance.GetAutoReaperSpeed( mFarmId, i, out move_speed );

                        GameObject go_reaper = new GameObject( string.Format( "HomeAuto_{0}_{1}", mFarmId, i ) );
                        zHomeReaper home_reaper = go_reaper.AddComponent<zHomeReaper>();

                        go_reaper.transform.localScale = Vector3.one * f_scale;
                        home_reaper.SetMoveSpeedBase( move_speed * f_scale  );
                        home_reaper.workingMode = zUserData.REAPER_WORK_STATE.Working_Auto;

                        mReapers.Add( home_reaper );

                        Rect reaper_work_range = new Rect();

                        reaper_work_range.center = new Vector2( -_field_w_reaper / 2, -_field_h_reaper / 2 );
                        reaper_work_range.size = new Vector2( _field_w_reaper, _field_h_reaper );

                        home_reaper.SetHomeLand( mTrans, reaper_work_range, mFarmId, i );
                        home_reaper.SetModel( zUserData.Instance.GetAutoReaperPath( i ), "", "", () =>
                        {
                        } );
                    }
                }
            }
        }

        /// <summary>
        /// Only reapers that are zAutoReaper instances are reset; all others are skipped.
        /// </summary>
        public void ResetAllAutoReapersPos()
        {
            foreach( zReaperBase reaper in mReapers )
            {
                zAutoReaper auto_reaper = reaper as zAutoReaper;

                if( auto_reaper != null )
                {
                    auto_reaper.ResetAutoInitPos();
                }
            }
        }

        /// <summary>
        /// All 64 states start NORMAL. Reapers are created right away, so this farm's user data
        /// must be readable when a block is constructed.
        /// </summary>
        public FieldBlock( Transform fieldTrans, int farmId, GameObject renderTempl )
        {
            mTrans = fieldTrans;
            mRenderTempl = renderTempl;
            mFarmId = farmId;

            mStates = new STATE[ all_plants ];

            for( int i = 0; i < all_plants; i++ )
            {
                STATE st = new STATE();
                mStates[ i ] = st;
            }

            TryInitReapersOnFarm();
        }

        /// <summary>
        /// Cleans up each reaper and drops the list, so UpdatePlantsForField must not run on this
        /// block afterwards.
        /// </summary>
        public void CleanUp()
        {
            foreach( zReaperBase reaper in mReapers )
            {
                reaper.CleanUp();
            }

            mReapers.Clear();
            mReapers = null;
        }

        /// <summary>
        /// The Fx child is shown only when the field is locked and the host body level already
        /// meets the unlock level; for example, a requirement of 5 with a host level of 6 shows it.
        /// The sign text, such as "lv.5", is only rewritten while the field is locked.
        /// </summary>
        public void RefreshUnlock()
        {
            bool bUnlocked = zUserData.Instance.IsFarmUnlocked( mFarmId );
            int lv;
            zUserData.Instance.IsFarmUnlocked_ConditionLv( mFarmId, out lv );
            int host_lv = zUserData.Instance.host_part_level[ (int)zUserData.SKIN_TYPE.BODY ];
            mTrans.Find( "Fx" ).gameObject.SetActive( bUnlocked == false && host_lv >= lv );

            if( bUnlocked == false )
            {
                mTrans.Find( "farm_paizi/Text" ).GetComponent<TextMesh>().text = string.Format( "lv.{0}", lv );
            }
        }

        /// <summary>
        /// Runs each frame. Grid spacing divides the field by cols - 1 so the outer plants sit on
        /// the edges: with a width of 1.6 the step is 1.6 / 7 ≈ 0.229, and X runs from -0.8 to 0.8
        /// around the field position. Locked fields only show the sign and draw nothing.
        /// </summary>
        public void UpdatePlantsForField()
        {
            float xp_start = -0.5f * _field_w;
            float yp_start = -0.5f * _field_h;
            float column_width = _field_w / ( plant_cols - 1 );
            float row_height = _field_h / ( plant_rows - 1 );

            Vector3 origin = new Vector3();
            Vector3 cameraBack = -Camera.main.transform.forward;

            bool bUnlocked = zUserData.Instance.IsFarmUnlocked( mFarmId );
            mTrans.Find( "farm_paizi" ).gameObject.SetActive( bUnlocked == false );

            if( bUnlocked )
            {
                // Mesh and material come from the first MeshFilter and MeshRenderer under the
                // farm's plant prefab, so every plant on a field shares one instanced draw.
                Mesh mesh = mRenderTempl.GetComponentInChildren<MeshFilter>().sharedMesh;
                Material mat = mRenderTempl.GetComponentInChildren<MeshRenderer>().sharedMaterial;

                Vector3 field_center = mTrans.position;

                // Counts the matrices written. Dead plants take no slot, so ct ends between 0 and
                // 64.
                int ct = 0;
                for( int i = 0; i < plant_rows; i++ )
                {
                    for( int j = 0; j < plant_cols; j++ )
                    {
                        int iK = i * plant_cols + j;

                        STATE state = mStates[ iK ];

                        // DEAD plants are neither positioned nor drawn, but they still elapse
                        // below so they can come back.
                        if( state.state != STATE.ENUM.DEAD )
                        {
                            origin.x = xp_start + j * column_width;
                            origin.z = yp_start + i * row_height;
                            origin.y = 0;
                            origin += field_center;

                            // Only NORMAL plants can be cut. If several reapers hit the same plant
                            // in one frame, each hit calls Cut, which just restarts the same DYING
                            // state.
                            if( state.state == STATE.ENUM.NORMAL )
                            {
                                foreach( var reaper in mReapers )
                                {
                                    float hit_ratio;
                                    if( reaper.HitPlantByPosition( ref origin, out hit_ratio ) )
                                    {
                                        state.Cut();
                                    }
                                }
                            }

                            // Scale follows the state's progress: BIRTH grows from 0 to 1 and
                            // DYING shrinks. For example, DYING at 0.05 of 0.2 s gives 1 - 0.25 =
                            // 0.75.
                            float inv_scale = 1f;
                            if( state.state == STATE.ENUM.BIRTH )
                            {
                                inv_scale = state.elapsed / state.duration;
                            }
                            else if( state.state == STATE.ENUM.DYING )
                            {
                                inv_scale = 1f - ( state.elapsed / state.duration );
                            }

                            // Every plant is turned to face back toward the camera, so the mesh
                            // acts as a billboard.
                            Quaternion rotation = Quaternion.LookRotation( cameraBack, Vector3.up );
                            Vector3 pos = origin;
                            Vector3 scale = Vector3.one * inv_scale;
                            mMatrixForOneKindPlans[ ct ].SetTRS( pos, rotation, scale );
                            ct++;
                        }

                        // Advancing after the matrix is written keeps elapsed within duration at
                        // draw time, which keeps the scale ratios between 0 and 1.
                        state.Elapse( Time.deltaTime );
                    }
                }
                // Draws ct instances from the shared buffer; the plants cast shadows but do not
                // receive them.
                Graphics.DrawMeshInstanced( mesh, 0, mat, mMatrixForOneKindPlans, ct, null, UnityEngine.Rendering.ShadowCastingMode.On, false );
            }
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        range_hori = new Vector2( -15, -5 );
        range_vert = new Vector2( 9, 18 );
        // The camera is placed at the fixed home entry position only when the follow camera
        // exists.
        if( zFollowCamera.Instance != null )
        {
            zFollowCamera.Instance.SetNearFar( -10f, -25f );
            zFollowCamera.Instance.transform.position = zConfig.fix_home_entry_cameraPos;
        }

        // Events for host stuff changed
        zEventManager.Instance.AddEventHandlerWithCleaner( zEventManager.host_reaper_skin_changed, ( e ) =>
        {
            RefreshHostReaper();
        }, mCleaner );

        // Host level changes and newly gained farms can both change lock state, so each one
        // rechecks every field's sign and Fx.
        zEventManager.Instance.AddEventHandlerWithCleaner( zEventManager.host_level_changed, ( e ) =>
        {
            foreach( var pair in mFarmBlocks )
            {
                pair.Value.RefreshUnlock();
            }
        }, mCleaner );

        zEventManager.Instance.AddEventHandlerWithCleaner( zEventManager.got_new_farm, ( e ) =>
        {
            foreach( var pair in mFarmBlocks )
            {
                pair.Value.RefreshUnlock();
            }
        }, mCleaner );

        // NPCs are spawned once here and are not tied to farm data.
        PrepareNPC();
    }

    /// <summary>
    /// For each entry of allPaths, spawns a random number of copies at random waypoints.
    /// Random.Range on ints excludes maxCount, so (1, 3) gives 1 or 2 and (0, 2) gives 0 or 1; a
    /// count of 0 skips the prefab load. Each entry is split on ';': part 0 is the resource path,
    /// and when more parts exist, part 1 is the move effect and part 2 the fly animation.
    /// </summary>
    public static void PrepareNPC( Transform parentNPC, Transform parentWP, string[] allPaths, int minCount, int maxCount, zWayPointNPC.NPC_TYPE npcType )
    {
        for( int i = 0; i < allPaths.Length; i++ )
        {
            int count = UnityEngine.Random.Range( minCount, maxCount );
            if( count <= 0 )
            {
                continue;
            }

            string[] path_clip = allPaths[ i ].Split( ';' );
            GameObject prefab_human = Resources.Load( path_clip[ 0 ] ) as GameObject;

            for( int j = 0; j < count; j++ )
            {
                // The starting waypoint is drawn separately for each copy, so several copies can
                // start at the same point.
                int child_id = UnityEngine.Random.Range( 0, parentWP.childCount );

                GameObject go_human = UnityEngine.GameObject.Instantiate( prefab_human, parentNPC, false );
                zWayPointNPC npc_human = go_human.AddComponent<zWayPointNPC>();

                npc_human.mNpcType = npcType;

                string anim_normal = "";
                string anim_fly = "";
                string fx_move = "";
                if( path_clip.Length > 1 )
                {
                    fx_move = path_clip[ 1 ];
                    anim_fly = path_clip[ 2 ];
                }

                npc_human.InitNPC( parentWP.GetChild( child_id ).GetComponent<zWayPoint>(), anim_normal, anim_fly, fx_move, true );
            }
        }
    }

    /// <summary>
    /// Each NPC kind walks its own waypoint group under the scene root. Farm vehicles can number
    /// zero.
    /// </summary>
    private void PrepareNPC()
    {
        // human
        PrepareNPC( transform.Find( "NPC" ), transform.Find( "WayPoints/HumanAndAnimals" ), zConfig.path_npc_human, 1, 3, zWayPointNPC.NPC_TYPE.HUMAN );
        PrepareNPC( transform.Find( "NPC" ), transform.Find( "WayPoints/HumanAndAnimals" ), zConfig.path_npc_animal, 1, 3, zWayPointNPC.NPC_TYPE.ANIMAL );
        PrepareNPC( transform.Find( "NPC" ), transform.Find( "WayPoints/StreetRoads" ), zConfig.path_npc_car, 1, 3, zWayPointNPC.NPC_TYPE.ROAD_VEHICLE );
        PrepareNPC( transform.Find( "NPC" ), transform.Find( "WayPoints/SkyPoints" ), zConfig.path_npc_bird, 1, 3, zWayPointNPC.NPC_TYPE.BIRD );
        PrepareNPC( transform.Find( "NPC" ), transform.Find( "WayPoints/FarmRoads" ), zConfig.path_npc_farmvehicle, 0, 2, zWayPointNPC.NPC_TYPE.FARM_VEHICLE );
    }

    /// <summary>
    /// Farm ids are 1-based, so farm 3 is at index 2. The array is null until AssignField has built
    /// the fields.
    /// </summary>
    public Transform GetFarmBlock( int farmId )
    {
        return mFieldsTransforms[ farmId - 1 ];
    }

    /// <summary>
    /// Does nothing until the nested prefab reports an instance, and Update calls it again each
    /// frame until then. Each child collider named "Farm&lt;n&gt;" becomes field n: the name minus
    /// "Farm" is parsed as the id, so a non-numeric suffix makes Convert throw.
    /// </summary>
    private void AssignField()
    {
        if( gameObject.GetComponent<zNestedPrefab>().GetInstanced() != null )
        {
            mFieldsTransforms = new Transform[ zConfig.fix_farm_count ];
            mPrefabsRender = new GameObject[ zConfig.fix_farm_count ];
            mMatrixForOneKindPlans = new Matrix4x4[ all_plants ];

            BoxCollider[] list_boxs = GetComponentsInChildren<BoxCollider>();

            for( int i = 0; i < list_boxs.Length; i++ )
            {
                BoxCollider bc = list_boxs[ i ];
                if( bc.gameObject.name.StartsWith( "Farm" ) )
                {
                    _field_w = bc.bounds.size.x * 0.8f;
                    _field_h = bc.bounds.size.z * 0.8f;

                    // single plant
                    int farmId = Convert.ToInt32( bc.gameObject.name.Replace( "Farm", "" ) );
                    mFieldsTransforms[ farmId - 1 ] = bc.transform;

                    // The callback captures bc and farmId, which are declared inside the loop, so
                    // each field keeps its own values. Adding a farm id that is already in
                    // mFarmBlocks throws, so field names must be unique.
                    zResourceManager.Instance.LoadSync( zConfig.path_scene_plants[ farmId - 1 ], ( o ) =>
                    {
                        GameObject prefab = o as GameObject;
                        mPrefabsRender[ farmId - 1 ] = prefab;

                        FieldBlock fb = new FieldBlock( bc.transform, farmId, prefab );
                        mFarmBlocks.Add( farmId, fb );
                        fb.RefreshUnlock();
                    } );
                }
            }

            // The host reaper model is loaded once here after field setup, and again whenever its
            // skin changes.
            RefreshHostReaper();
        }
    }

    /// <summary>
    /// Taps counted on the debug collider. UpdateDebugClick zeroes the count once a full second
    /// passes without a tap.
    /// </summary>
    public int m_Debug_Count = 0;
    float m_DebugCDTimer = 0;
    /// <summary>
    /// For example, taps 0.5 s apart keep the timer above 0 and can reach 10, while a 1.2 s gap
    /// lets it reach 0 and the count restarts.
    /// </summary>
    private void UpdateDebugClick()
    {
        if( m_DebugCDTimer > 0 )
        {
            m_DebugCDTimer -= Time.deltaTime;
        }

        if( m_DebugCDTimer <= 0 )
        {
            m_Debug_Count = 0;
        }
    }

    // Update is called once per frame
    void Update()
    {
        UpdateDebugClick();

        // Field setup is retried every frame until the nested prefab is instanced.
        if( mFieldsTransforms == null )
        {
            AssignField();
        }

        // Set when a tap switches to the reaping stage, so that this frame skips drawing the
        // plants.
        bool _bCheckDone = false;

        // Taps are ignored until the scene map reports ready. The name of the hit object decides
        // the action.
        if( zTouchManager.Instance.IsClick() && m_bSceneIsReady )
        {
            RaycastHit rh;
            if( Physics.Raycast( Camera.main.ScreenPointToRay( zTouchManager.Instance.GetLastPos() ), out rh ) )
            {
                string path = rh.collider.gameObject.name;
                if( path.Equals( "HostReaperClick" ) )
                {
                    zUtils.PlayFlashWhite( rh.collider.gameObject.transform, 0.15f );
                    zUIMan.Instance().ShowUI( "ui/prefabs/ui_reaper_main" );
                }
                else if( path.Equals( "HouseClick" ) )
                {
                    zUIMan.Instance().ShowUIEx( "ui/prefabs/ui_achievement", ( ui_base ui ) =>
                     {
                         ( ui as ui_achievement ).SelectToggle( (int)ui_achievement.UI_ACHIEVEMENT_STATE.ACHIEVEMENT );
                     } );
                }
                else if( path.Equals( "CustomCollider" ) )
                {
                    // debug
                    if( zConfig.enable_debug )
                    {
                        m_Debug_Count++;
                        m_DebugCDTimer = 1;

                        // The tenth tap in a row toggles debug mode. The count and timer then
                        // reset, so the next toggle needs ten more taps.
                        if( m_Debug_Count == 10 )
                        {
                            // enable debug
                            zUtils.g_bDebugModeOpen = !zUtils.g_bDebugModeOpen;
                            zUIMan.Instance().FlashTip( "Debug Mode " + ( zUtils.g_bDebugModeOpen ? "Open" : "Close" ) );

                            ui_mainmenu_hud hud = zUIMan.Instance().GetUI( "ui/prefabs/ui_mainmenu_hud" ) as ui_mainmenu_hud;
                            if( hud != null )
                            {
                                hud.RefreshDebug();
                            }

                            m_Debug_Count = 0;
                            m_DebugCDTimer = 0;
                        }
                    }
                }
                else if( path.StartsWith( "Farm" ) )
                {
                    // Collider names have the form "Farm<n>", where n is the 1-based farm id used
                    // by user data and by the reaping stage.
                    string idText = rh.collider.gameObject.name.Replace( "Farm", "" );
                    int farmId = Convert.ToInt32( idText );

                    if( zUserData.Instance.IsFarmUnlocked( farmId ) )
                    {
                        zGameLogic.Instance().ChangeGameStage( zGameLogic.GAME_WORLD_STATE.FARM_REAPING, Convert.ToInt32( idText ) );
                        _bCheckDone = true;
                    }
                    else
                    {
                        zUIMan.Instance().ShowUIEx( "ui/prefabs/ui_farm_unlock", ( ui_base ui ) =>
                         {
                             ( ui as ui_farm_unlock ).SetFarmID( farmId );
                         } );
                    }
                }
            }
        }

        // The blocks are gone after CleanUp; this object's last Update still runs before it is destroyed.
        if( !_bCheckDone && mFarmBlocks != null )
        {
            UpdatePlantFields();
        }
    }

    /// <summary>
    /// Each block computes and draws its own plants; nothing is batched across blocks.
    /// </summary>
    private void UpdatePlantFields()
    {
        foreach( var pair in mFarmBlocks )
        {
            pair.Value.UpdatePlantsForField();
        }
    }

    /// <summary>
    /// Order: the host model, then every block's reapers, then the base map, then the event
    /// handlers. Setting mFarmBlocks to null also stops Update from drawing plants.
    /// </summary>
    public override void CleanUp()
    {
        if( mModel != null )
        {
            mModel.CleanUp();
            mModel = null;
        }

        foreach( var block in mFarmBlocks )
        {
            block.Value.CleanUp();
        }

        mFarmBlocks.Clear();
        mFarmBlocks = null;

        base.CleanUp();

        mCleaner.DisposeCleaner();
        mCleaner = null;
    }

    private void LateUpdate()
    {
        // Runs after every Update call of the frame.
        HandleTouchManager();
    }

    /// <summary>
    /// Loads the three host reaper parts. When loading finishes, the model root is parented under
    /// the HostReaperClick child at zero local position and rotation, so taps on that collider
    /// reach it. If the child is missing, the model is left as SetModel created it.
    /// </summary>
    private void RefreshHostReaper()
    {
        mModel.SetModel( zUserData.Instance.GetHostReaperBodyPath(),
                         zUserData.Instance.GetHostReaperBladePath(),
                         zUserData.Instance.GetHostReaperWheelPath(),
                         () =>
                         {
                             GameObject go_reaper_model = mModel.GetModelRoot();
                             Transform click_parent = transform.Find( "HostReaperClick" );

                             if( click_parent )
                             {
                                 go_reaper_model.transform.SetParent( click_parent );
                                 go_reaper_model.transform.localPosition = Vector3.zero;
                                 go_reaper_model.transform.localEulerAngles = Vector3.zero;
                             }
                         } );
    }

    /// <summary>
    /// Resets the auto reapers on every field already in mFarmBlocks; fields whose load callback
    /// has not run are not included.
    /// </summary>
    public void ResetAllAutoReapersPos()
    {
        foreach( FieldBlock fb in mFarmBlocks.Values )
        {
            fb.ResetAllAutoReapersPos();
        }
    }

    /// <summary>
    /// Raises home_ready, then starts at most one guide. While the main guide is unfinished, only
    /// its home step starts it, and that path returns before the enter_home SDK event is sent.
    /// After the main guide, the challenge guide starts at its saved step, where 0 means the
    /// configured first step.
    /// </summary>
    public override void OnChangedMap()
    {
        base.OnChangedMap();

        zEventManager.Instance.RaiseEvent( zEventManager.home_ready, null );

        if( !zUserData.Instance.IsGuideFinished() )
        {
            if( zUserData.Instance.IsHomeStep() )
            {
                zUIGuideMan.Instance.StartGuide( zUserData.Instance.guide_step );
                return;
            }
        }
        else if( zUserData.Instance.ShouldShowChallengeGuide( true ) )
        {
            int start_step = zUserData.Instance.challenge_guide_step;
            // start step!!!
            if( start_step == 0 )
            {
                start_step = zConfig.fix_challenge_guide_begin;
            }
            zUIGuideMan.Instance.StartGuide( start_step );
        }

        zSDKManager.SendEvent( SDKDataEvents.enter_home, null );
    }
}
