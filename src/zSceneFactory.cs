/*
 * Drives the factory model's animation and smoke effects. AddPlant starts 5 s of wheel rolling and
 * PlayYancong starts 1 s of chimney output. Update counts both timers down, and every start or
 * stop goes through RefreshAnimator, which maps the flags to an animator stage and state, with the
 * chimney taking priority over rolling. TryLoadSceneFx must run before the first RefreshAnimator,
 * because stage changes play or stop the smoke effect it creates.
 */
using UnityEngine;

public class zSceneFactory : MonoBehaviour
{
    private delegate void ParticleSystemHandler( ParticleSystem ps );
    private delegate void TrailRenderHandler( TrailRenderer tr );

    private Animator mAnimator;

    float addCD = 0;
    float yancongCD = 0;

    bool bRolling = false;
    bool bYancong = false;

    Transform mObjFeilun;
    Transform mObjYancong;

    GameObject mFxYancongOut;
    GameObject mFxSmoke;

    // Start is called before the first frame update
    void Start()
    {
        mAnimator = GetComponent<Animator>();
    }

    public Transform GetFeilun() { return mObjFeilun; }

    public Transform GetYancong() { return mObjYancong; }

    public void ChoosePlantInBoxModel( string name )
    {
        transform.Find( "nongzuowu_gongchang/" + name ).gameObject.SetActive( true );
    }

    /// <summary>
    /// Applies each callback to every particle system or trail renderer under root. A null callback
    /// skips that kind of component.
    /// </summary>
    private void HandleFx( Transform root, ParticleSystemHandler cbPS, TrailRenderHandler cbTR )
    {
        if( cbPS != null )
        {
            ParticleSystem[] pss = root.GetComponentsInChildren<ParticleSystem>();
            foreach( ParticleSystem ps in pss )
            {
                cbPS( ps );
            }
        }

        if( cbTR != null )
        {
            TrailRenderer[] trs = root.GetComponentsInChildren<TrailRenderer>();
            foreach( TrailRenderer tr in trs )
            {
                cbTR( tr );
            }
        }
    }

    /// <summary>
    /// Both effects are instantiated under the factory and immediately stopped and cleared, so they
    /// stay hidden until a stage change plays them.
    /// </summary>
    public void TryLoadSceneFx()
    {
        GameObject world_gongchang_f = Resources.Load( "fx/Prefab/effect/eff_gongchang_smoke_01" ) as GameObject;
        mFxSmoke = GameObject.Instantiate( world_gongchang_f, transform, false );
        mFxSmoke.name = "fx_loaded_smoke";
        HandleFx( mFxSmoke.transform, ( ps ) =>
        {
            ps.Stop( true, ParticleSystemStopBehavior.StopEmittingAndClear );
        }, null );

        GameObject world_gongchang_yc_out = Resources.Load( "fx/Prefab/effect/eff_gongchang_yanchong_out" ) as GameObject;
        mFxYancongOut = GameObject.Instantiate( world_gongchang_yc_out, transform, false );
        mFxYancongOut.name = "fx_loaded_yancong";
        HandleFx( mFxYancongOut.transform, ( ps ) =>
        {
            ps.Stop( true, ParticleSystemStopBehavior.StopEmittingAndClear );
        }, null );
    }

    /// <summary>
    /// Stage 0 is idle, 1 is rolling and 2 is chimney. The state crossfade runs on every call, but
    /// effects only change when the stage differs from the animator's previous integer: smoke plays
    /// only in stage 1, and stage 2 plays the chimney effect after 0.5 s if it still exists.
    /// </summary>
    void RefreshAnimator()
    {
        int stage = 0;
        string play_anim_name = "zhuanlun_none";
        if( bYancong )
        {
            stage = 2;
            play_anim_name = "yancong";
        }
        else if( bRolling )
        {
            stage = 1;
            play_anim_name = "zhuanlun";
        }

        if( mAnimator )
        {
            int prevStage = mAnimator.GetInteger( "stage" );
            mAnimator.SetInteger( "stage", stage );
            PlayActionGoToState( mAnimator, play_anim_name, 0, 0.1f );

            if( prevStage != stage )
            {
                if( stage == 1 )
                {
                    HandleFx( mFxSmoke.transform, ( ps ) =>
                    {
                        ps.Play( false );
                    }, null );
                }
                else
                {
                    HandleFx( mFxSmoke.transform, ( ps ) =>
                    {
                        ps.Stop( false, ParticleSystemStopBehavior.StopEmitting );
                    }, null );
                }

                if( stage == 2 )
                {
                    zTimer.Instance.RunDelayTask( 0.5f, () =>
                     {
                         if( mFxYancongOut != null )
                         {
                             HandleFx( mFxYancongOut.transform, ( ps ) =>
                              {
                                  ps.Play( false );
                              }, null );
                         }
                     } );
                }
            }
        }
    }

    /// <summary>
    /// Calling again while active restarts the full 1 s window.
    /// </summary>
    public void PlayYancong()
    {
        yancongCD = 1;
        bYancong = true;
        RefreshAnimator();
    }

    /// <summary>
    /// Calling again while rolling resets the countdown to a full 5 s.
    /// </summary>
    public void AddPlant()
    {
        addCD = 5;
        bRolling = true;
        RefreshAnimator();
    }

    // Update is called once per frame
    void Update()
    {
        // Each timer is checked only while its flag is set, and RefreshAnimator runs once when
        // that timer expires.
        if( bRolling )
        {
            addCD -= Time.deltaTime;

            if( addCD <= 0 )
            {
                bRolling = false;
                RefreshAnimator();
            }
        }

        if( bYancong )
        {
            yancongCD -= Time.deltaTime;

            if( yancongCD <= 0 )
            {
                bYancong = false;
                RefreshAnimator();
            }
        }
    }

    // Play to the target state.
    void PlayActionGoToState( Animator animator, string stateName, int layer = 0, float transitionDuration = -1 )
    {
        // An update of 0 applies pending animator changes. If a transition is already running,
        // jumping to its target state first lets the crossfade start from a settled state.
        float normalizedTime = float.NegativeInfinity;

        animator.Update( 0.0f );

        int nextStateFullHash = animator.GetNextAnimatorStateInfo( layer ).fullPathHash;
        if( nextStateFullHash != 0 )
        {
            animator.Play( nextStateFullHash, layer );
            animator.Update( 0.0f );
        }

        animator.CrossFade( stateName, transitionDuration, layer, normalizedTime );
    }
}
