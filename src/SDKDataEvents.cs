/// <summary>
/// Holds analytics event names as static strings for sound toggles, challenges, play mode, the
/// guide, home, coin and diamond flow, ad rewards, buffs and task completion. Each value matches
/// its field name, except the two mode fields.
/// </summary>
public static class SDKDataEvents
{  
    public static string sfx_on = "sfx_on";
    public static string sfx_off = "sfx_off";

    public static string music_on = "music_on";
    public static string music_off = "music_off";

    public static string cnt_achievement = "cnt_achievement";

    public static string challenge_begin = "challenge_begin";
    public static string challenge_cancel = "challenge_cancel";
    public static string challenge_succ = "challenge_succ";
    public static string challenge_fail = "challenge_fail";

    /// <summary>
    /// The value drops the field name's _t suffix, so the event string is mode_manual.
    /// </summary>
    public static string mode_manual_t = "mode_manual"; //time
    public static string mode_auto_t = "mode_auto"; //time

    public static string guide_step = "guide_step";

    public static string enter_home = "enter_home";

    public static string gain_coin = "gain_coin";
    public static string cost_coin = "cost_coin";

    public static string gain_diamond = "gain_diamond";
    public static string cost_diamond = "cost_diamond";

    public static string ad_gain_coin = "ad_gain_coin";
    public static string ad_double_price = "ad_double_price";
    public static string ad_speedup = "ad_speedup";
    public static string ad_fill_transporter = "ad_fill_transporter";
    public static string ad_recall_transporter = "ad_recall_transporter";
    public static string ad_offline_double = "ad_offline_double";
    public static string ad_reap_all = "ad_reap_all";
    public static string ad_lv_coin = "ad_lv_coin";

    /// <summary>
    /// Each ad_buff_ name pairs with a buff_ name below and differs only by the ad_ prefix.
    /// </summary>
    public static string ad_buff_speedup = "ad_buff_speedup";
    public static string ad_buff_fill = "ad_buff_fill";
    public static string ad_buff_recall = "ad_buff_recall";

    public static string buff_speedup = "buff_speedup";
    public static string buff_fill = "buff_fill";
    public static string buff_recall = "buff_recall";

    //任务完成时打点
    public static string task_complete = "task_complete";
}
