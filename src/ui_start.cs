/*
 * Start panel that fills in the publication number and version texts when created, then runs
 * ButtonStart at once. ButtonStart brings the user online, sets the SDK user, enters the last
 * scene and closes the panel.
 */
using UnityEngine;
using UnityEngine.UI;

using DG.Tweening;

public class ui_start : ui_base
{
   public override void OnCreate()
    {
        base.OnCreate();

        RefreshUI();

        ButtonStart();
    }

    public void RefreshUI()
    {
        transform.Find("Txt_PubNumber").GetComponent<Text>().text = string.Format( zData.GetString(7002), zUtils.GetISBN() );
        transform.Find("Txt_Version").GetComponent<Text>().text = string.Format( zData.GetString(7001), zUtils.GetVersionName() );
    }


    public void ButtonStart()
    {
        zUIMan.Instance().UISound(zSFXConfigs.SFX.UI_Back);
        zUserData.Instance.Online();

        zSDKManager.SetUserOnce();

        // A last scene id of 0 opens the world overview; any other id reopens farm reaping in that
        // scene.
        if(zUserData.Instance.last_scene_id == 0)
        {
            zGameLogic.Instance().ChangeGameStage( zGameLogic.GAME_WORLD_STATE.BIGWORD_OVERVIEW, 0 );
        }
        else
        {
            zGameLogic.Instance().ChangeGameStage(zGameLogic.GAME_WORLD_STATE.FARM_REAPING, zUserData.Instance.last_scene_id);
        }

        DestroyPanel();
    }

    void Awake()
    {
        m_bPlayPopSFX = false;
    }
}
