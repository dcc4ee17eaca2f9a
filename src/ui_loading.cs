/*
 * Shows a loading slider and closes itself. The slider fills toward 90% over min_life_time, then
 * jumps to 100% and closes 0.2 s later. That happens once LoadFinished has been called and the
 * minimum time has passed, or once max_life_time passes in any case. The version text appears only
 * on the first creation in the process, tracked by a static flag.
 */
using UnityEngine;
using UnityEngine.UI;

public class ui_loading : ui_base {
    private float min_life_time = 0.5f;    //不阻碍进入的最短时间
    private float max_life_time = 5f;      //进入游戏等待加载的最长时间

    float elapsed_time = 0;
    bool bOkToClose = false;   //场景加载完毕
    private static bool s_bFirstTime = true;  //第一次

    public static ui_loading Instance = null;

    void Awake() {
        Instance = this;
        m_bPlayPopSFX = false;
    }

    public override void OnCreate() {
        base.OnCreate();

        transform.Find("Widget/Slider").GetComponent<Slider>().value = 0.0f;

        if (s_bFirstTime) {
            s_bFirstTime = false;
            transform.Find("Widget/Txt_Version").GetComponent<Text>().text = string.Format(zData.GetString(7001), Application.version);
        }
        else{
            transform.Find("Widget/Txt_Version").GetComponent<Text>().text = "";
        }
    }

    public void LoadFinished(){
        bOkToClose = true;
    }

    void Update() {
        // Set to -1 once closing is scheduled, so scheduling happens once and the slider stops
        // updating.
        if(min_life_time > 0){
            elapsed_time += Time.deltaTime;

            // Example: after 0.25 s, min(1, 0.5)*0.9 gives 0.45.
            float f = Mathf.Min(1f, elapsed_time/min_life_time) * 0.9f;

            if((bOkToClose && elapsed_time>min_life_time) || (elapsed_time>max_life_time)){
                f = 1f;
                min_life_time = -1;
                zTimer.Instance.RunDelayTask(0.2f, () => {
                    DestroyPanel();
                });
            }

            transform.Find("Widget/Slider").GetComponent<Slider>().value = f;
        }
    }

    void OnDestroy() {
        Instance = null;
    }
}
