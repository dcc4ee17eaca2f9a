/*
 * Gathers the game's fixed numbers, resource paths, ad and tracking settings and save-file
 * locations in one static class whose members other code reads directly. Members marked const are
 * fixed at compile time, while the static fields can be reassigned while the game runs. Many
 * arrays have lengths that match a count constant: the body, blade and wheel model and icon arrays
 * hold ten entries each, like the fix_*_res_count values; the per-crop arrays hold nine, like
 * fix_farm_count; path_auto_reaper holds eight, like max_auto_reaper_count. The two methods build
 * save-file paths under Application.persistentDataPath each time they are called.
 */
using System.Collections.Generic;
using UnityEngine;

public static class zConfig
{
    /// <summary>
    /// Equals the eight entries of path_auto_reaper.
    /// </summary>
    public const int max_auto_reaper_count = 8;
    /// <summary>
    /// Equals the two entries each in path_transporters and path_workers.
    /// </summary>
    public const int fix_transporter_count = 2;
    public const long fix_recall_trans_diamond = 6000;
    /// <summary>
    /// These three counts equal the ten entries in each body, blade and wheel model array and its
    /// icon array, so adding a part means growing both arrays of that kind and the count together.
    /// </summary>
    public const int fix_body_res_count = 10;
    public const int fix_blade_res_count = 10;
    public const int fix_wheel_res_count = 10;


    /// <summary>
    /// Equals the nine entries of each per-crop array below and fix_reaper_all_count.
    /// </summary>
    public const int fix_farm_count = 9;
    /// <summary>
    /// A static field rather than a const, so it can be reassigned at run time; like
    /// fix_recall_trans_diamond it is a long.
    /// </summary>
    public static long fix_money_for_one_exp = 10;
    public const float fix_factory_routine_time = 1;
    public const float fix_transport_move_duration = 9;
    public const float fix_reaper_cut_sfx_cd = 0.1f;
    public const float sfx_min_dist = 5f; //点位到此间距时，声音正常播放
    public const float sfx_max_dist = 20f; //超出此间距，由max_distance_factor拟合剩余部分的比值

    /// <summary>
    /// Overview and farm both use -10 on z; the two far values are 15 and 30 units more negative.
    /// </summary>
    public const float camera_z_dist_overview = -10;
    public const float camera_z_dist_farm = -10;
    public const float camera_z_far_in_farm = -25;
    public const float camera_z_far_in_farm_large = -40;

    /// <summary>
    /// Static fields rather than consts because a C# const cannot hold a struct such as Vector3;
    /// the same holds for every Vector3 below.
    /// </summary>
    public static Vector3 fix_home_entry_cameraPos = new Vector3(-6.6f, 0, 11.1f);
    public static Vector3 fix_farm_entry_cameraPos = new Vector3(3.8f, 0, -3.8f);
    /// <summary>
    /// The lower speed bound is a mutable static field, while the upper bound of 8 is a const.
    /// </summary>
    public static float fix_min_reaper_speed = 0.1f;
    public const float fix_max_reaper_speed = 8;
    /// <summary>
    /// Works out to (0, 0.4, 0.12).
    /// </summary>
    public static Vector3 fix_worker_carry_offset = Vector3.up * 0.4f + Vector3.forward * 0.12f;
    public const float fix_worker_carry_box_to_truck = 3.5f;
    public const float fix_ui_slide_inout = 0.2f;
    /// <summary>
    /// Both cooldowns equal zEncourageReward.fix_encourage_auto_cancel_duration at 300, but they
    /// are separate constants, so changing one leaves the others as they are.
    /// </summary>
    public const float fix_encourage_recall_trans_cd = 300;
    public const float fix_encourage_fill_trans_cd = 300;
    public const double fix_encourage_auto_speedup_effect_time = 120;
    public const float fix_reap_all_fx_duration = 1;
    public const float fix_reaper_speed_up = 2;
    public const double fix_encourage_coin_time = 1200; //1200, 20分钟
    public const int fix_max_box_in_farm = 500;
    public const double fix_max_offline_time = 7200; // 最大可计算离线收益时间 两小时
    public const double fix_offline_coef = 0.2; // 离线收益系数
    public const int fix_challenge_duration = 300;
    public const int fix_challenge_target_calc_duration = 300;
    public const int fix_challenge_coin_calc_duration = 1800;
    public const float fix_challenge_multi_coef = 1.2f;
    public const int challenge_unlock_min_lv = 11;
    public const int fix_challenge_guide_begin = 1001;
    public const int fix_reaper_all_count = 9;
    /// <summary>
    /// All three points have y = 0; top and bottom share x = 11 while center is at x = 8, and top
    /// has the smaller z (-3), bottom the larger (10).
    /// </summary>
    public static Vector3 fix_reap_all_pos_s_center = new Vector3(8, 0, 3.51f);
    public static Vector3 fix_reap_all_pos_s_top = new Vector3(11.0f, 0, -3.0f);
    public static Vector3 fix_reap_all_pos_s_bottom = new Vector3(11.0f, 0, 10.0f);
    /// <summary>
    /// A unit vector along negative x: 21 units of fix_reap_all_dist along it take x = 11 to x =
    /// -10, and 21 divided by fix_reap_all_duration of 3 is 7 per unit of duration.
    /// </summary>
    public static Vector3 fix_reap_all_dir = new Vector3(-1, 0, 0);
    public const float fix_reap_all_dist = 21;
    public const float fix_reap_all_duration = 3;
    public const int fix_encourage_refresh_offset = 0; //分钟
    public const float fix_fx_ui_fly_duration = 1;
    /// <summary>
    /// A static field defaulting to true, so it can be changed at run time; enable_debug below
    /// defaults to false.
    /// </summary>
    public static bool debug_skip_guide = true;
    public static float buff_ad_probability = 0.5f;
    public static float channel_task_duration = 15;
    /// <summary>
    /// The channel's task server, asked with the task token once the countdown ends; this machine
    /// by default, where stubs/TaskServer answers.
    /// </summary>
    public static string channel_task_url = "http://127.0.0.1:47231/channel_task";
    public static bool enable_debug = false;


    /// <summary>
    /// Keys 0, 1 and 2 are the zUserData.BUFF_TYPE values; durations in seconds.
    /// </summary>
    public static Dictionary<int, float> buff_time = new Dictionary<int, float>
    {
        { 0, 20 },
        { 2, 30 },
        { 1, 30 }
    };

    /// <summary>
    /// Same three keys as buff_time, each set to 120 instead of 20 or 30; the initializer order of
    /// keys does not matter, and reading either dictionary by indexer with another key throws
    /// KeyNotFoundException.
    /// </summary>
    public static Dictionary<int, float> buff_time_ad = new Dictionary<int, float>
    {
        { 0, 120 },
        { 2, 120 },
        { 1, 120 }
    };


    public static string tracking_app_key = "YOUR_TRACKING_APP_KEY";
    public static string tracking_channel_id = "baidu";
    public static string topon_app_key = "YOUR_TOPON_APP_KEY";
    public static string topon_app_id = "YOUR_TOPON_APP_ID";
    public static string topon_video_code = "YOUR_TOPON_VIDEO_PLACEMENT_ID";
    public static string topon_embed_code = "YOUR_TOPON_EMBED_PLACEMENT_ID";
    /// <summary>
    /// Maps an ad channel name to its list of ad IDs; indexing with a name that is not a key throws
    /// KeyNotFoundException.
    /// </summary>
    public static Dictionary<string, string[]> trackingAdInfo = new Dictionary<string, string[]>()
    {
        // ad channel - ad id list
        {
            // csj
            "csj",
            new[]
            {
                "YOUR_CSJ_AD_ID_1",
                "YOUR_CSJ_AD_ID_2",
                "YOUR_CSJ_AD_ID_3",
                "YOUR_CSJ_AD_ID_4"
            }
        },
        {
            // ylh
            "ylh",
            new[]
            {
                "YOUR_YLH_AD_ID_1",
                "YOUR_YLH_AD_ID_2"
            }
        }
    };

    /// <summary>
    /// Matches one of the trackingAdInfo keys.
    /// </summary>
    public static string adChannel = "csj";
    /// <summary>
    /// Holds the four "csj" IDs and then the two "ylh" IDs in trackingAdInfo's order, six in all;
    /// it is a separate array, so editing one list leaves the other unchanged.
    /// </summary>
    public static string[] adIdList = new[]
    {
        "YOUR_CSJ_AD_ID_1",
        "YOUR_CSJ_AD_ID_2",
        "YOUR_CSJ_AD_ID_3",
        "YOUR_CSJ_AD_ID_4",
        "YOUR_YLH_AD_ID_1",
        "YOUR_YLH_AD_ID_2",
    };
    /// <summary>
    /// Static initializers run in declaration order, so this reads adChannel's initial value and
    /// becomes "ad_csj"; reassigning adChannel later does not change it.
    /// </summary>
    public static string thinkingChannel = "ad_" + adChannel;
    public static string RewardAdUnitID = "YOUR_REWARD_AD_UNIT_ID";
    public static string FullAdUnitID = "YOUR_FULL_AD_UNIT_ID";


    /// <summary>
    /// Built on each call, so persistentDataPath, Unity's per-platform writable folder, is read
    /// only when the path is needed; renaming the file means a profile saved under the old name is
    /// no longer found here.
    /// </summary>
    public static string user_save_file()
    {
        return Application.persistentDataPath + "/user_profile_4.dat";
    }

    /// <summary>
    /// For farmId 3 this gives persistentDataPath + "/farm4_data_3.farm", so each farm id has its
    /// own file.
    /// </summary>
    public static string file_path_farm(int farmId)
    {
        return Application.persistentDataPath + string.Format("/farm4_data_{0}.farm", farmId);
    }

    /// <summary>
    /// Resource paths in this class carry no file extension.
    /// </summary>
    public const string path_common_circle_progress = "ui/prefabs/common_circle_progress";
    public const string path_factory_circle_progress = "ui/prefabs/factory_circle_progress";

    public static string path_package_box = "models/transporters/yunshuche/xiangzi_prefab";
    /// <summary>
    /// Two entries, the same count as path_workers and fix_transporter_count.
    /// </summary>
    public static string[] path_transporters =
    {
        "models/transporters/yunshuche/yunshuche1_prefab",
        "models/transporters/yunshuche/yunshuche2_prefab"
    };

    public static string[] path_workers =
    {
        "models/transporters/yunshuche/banyungong1_prefab_anim",
        "models/transporters/yunshuche/banyungong2_prefab_anim"
    };


    /// <summary>
    /// Entries 5 to 8 are in folders 6 to 9 but use the file names of models 1, 2, 3 and 5; the
    /// blade and wheel arrays follow the same pattern, while the icon arrays number all ten files
    /// in order.
    /// </summary>
    public static string[] path_host_reaper_body =
    {
        "models/reapers/zhushougeji1/zhuti1_prefab",
        "models/reapers/zhushougeji2/zhuti2_prefab",
        "models/reapers/zhushougeji3/zhuti3_prefab",
        "models/reapers/zhushougeji4/zhuti4_prefab",
        "models/reapers/zhushougeji5/zhuti5_prefab",
        "models/reapers/zhushougeji6/zhuti1_prefab",
        "models/reapers/zhushougeji7/zhuti2_prefab",
        "models/reapers/zhushougeji8/zhuti3_prefab",
        "models/reapers/zhushougeji9/zhuti5_prefab",
        "models/reapers/zhushougeji10/zhuti10_prefab"
    };

    public static string[] path_icon_body =
    {
        "ui/art/icon/icon_zhuti1",
        "ui/art/icon/icon_zhuti2",
        "ui/art/icon/icon_zhuti3",
        "ui/art/icon/icon_zhuti4",
        "ui/art/icon/icon_zhuti5",
        "ui/art/icon/icon_zhuti6",
        "ui/art/icon/icon_zhuti7",
        "ui/art/icon/icon_zhuti8",
        "ui/art/icon/icon_zhuti9",
        "ui/art/icon/icon_zhuti10"
    };

    public static string[] path_host_reaper_blade =
    {
        "models/reapers/zhushougeji1/daoju1_prefab",
        "models/reapers/zhushougeji2/daoju2_prefab",
        "models/reapers/zhushougeji3/daoju3_prefab",
        "models/reapers/zhushougeji4/daoju4_prefab",
        "models/reapers/zhushougeji5/daoju5_prefab",
        "models/reapers/zhushougeji6/daoju1_prefab",
        "models/reapers/zhushougeji7/daoju2_prefab",
        "models/reapers/zhushougeji8/daoju3_prefab",
        "models/reapers/zhushougeji9/daoju5_prefab",
        "models/reapers/zhushougeji10/daoju10_prefab"
    };

    public static string[] path_icon_blade =
    {
        "ui/art/icon/icon_daoju1",
        "ui/art/icon/icon_daoju2",
        "ui/art/icon/icon_daoju3",
        "ui/art/icon/icon_daoju4",
        "ui/art/icon/icon_daoju5",
        "ui/art/icon/icon_daoju6",
        "ui/art/icon/icon_daoju7",
        "ui/art/icon/icon_daoju8",
        "ui/art/icon/icon_daoju9",
        "ui/art/icon/icon_daoju10"
    };

    public static string[] path_host_reaper_wheel =
    {
        "models/reapers/zhushougeji1/luntai1_prefab",
        "models/reapers/zhushougeji2/luntai2_prefab",
        "models/reapers/zhushougeji3/luntai3_prefab",
        "models/reapers/zhushougeji4/luntai4_prefab",
        "models/reapers/zhushougeji5/luntai5_prefab",
        "models/reapers/zhushougeji6/luntai1_prefab",
        "models/reapers/zhushougeji7/luntai2_prefab",
        "models/reapers/zhushougeji8/luntai3_prefab",
        "models/reapers/zhushougeji9/luntai5_prefab",
        "models/reapers/zhushougeji10/luntai10_prefab"
    };

    public static string[] path_icon_wheel =
    {
        "ui/art/icon/icon_luntai1",
        "ui/art/icon/icon_luntai2",
        "ui/art/icon/icon_luntai3",
        "ui/art/icon/icon_luntai4",
        "ui/art/icon/icon_luntai5",
        "ui/art/icon/icon_luntai6",
        "ui/art/icon/icon_luntai7",
        "ui/art/icon/icon_luntai8",
        "ui/art/icon/icon_luntai9",
        "ui/art/icon/icon_luntai10"
    };

    /// <summary>
    /// Entries 3 and 4 are directly in fx/Prefab, the rest in fx/Prefab/effect, so each string must
    /// follow its own asset.
    /// </summary>
    public static string[] path_scene_cut_fx =
    {
        "fx/Prefab/effect/eff_crop_corn_01",
        "fx/Prefab/effect/eff_crop_wheat_01_04",
        "fx/Prefab/effect/eff_crop_tomato_03",
        "fx/Prefab/eff_crop_sunflower_01",
        "fx/Prefab/eff_crop_orange_01",
        "fx/Prefab/effect/eff_crop_rose_01",
        "fx/Prefab/effect/eff_crop_pea_01",
        "fx/Prefab/effect/eff_crop_grape_01",
        "fx/Prefab/effect/eff_crop_eggplant_01"
    };

    /// <summary>
    /// Bare names with no folder, unlike the other path arrays; their stems follow
    /// path_scene_plants entry for entry.
    /// </summary>
    public static string[] path_factory_deco_model =
    {
        "yumi_gongchang",
        "xiaomai_gongchang",
        "fanqie_gongchang",
        "xiangrikui_gongchang",
        "juzi_gongchang",
        "meigui_gongchang",
        "wandou_gongchang",
        "putao_gongchang",
        "niuyouguo_gongchang"
    };

    /// <summary>
    /// All nine entries are the same path, so every index gives the same effect.
    /// </summary>
    public static string[] path_scene_reap_all_fx =
    {
        "fx/Prefab/eff_crop_corn_fc_01",
        "fx/Prefab/eff_crop_corn_fc_01",
        "fx/Prefab/eff_crop_corn_fc_01",
        "fx/Prefab/eff_crop_corn_fc_01",
        "fx/Prefab/eff_crop_corn_fc_01",
        "fx/Prefab/eff_crop_corn_fc_01",
        "fx/Prefab/eff_crop_corn_fc_01",
        "fx/Prefab/eff_crop_corn_fc_01",
        "fx/Prefab/eff_crop_corn_fc_01"
    };

    /// <summary>
    /// Index 0 holds farm_changjing2 and index 1 holds farm_changjing1, so for those two the index
    /// does not follow the number in the file name.
    /// </summary>
    public static string[] path_scene_map_list =
    {
        "models/farms/farm_prefabs/farm_changjing2",
        "models/farms/farm_prefabs/farm_changjing1",
        "models/farms/farm_prefabs/farm_changjing3",
        "models/farms/farm_prefabs/farm_changjing4",
        "models/farms/farm_prefabs/farm_changjing5",
        "models/farms/farm_prefabs/farm_changjing6",
        "models/farms/farm_prefabs/farm_changjing7",
        "models/farms/farm_prefabs/farm_changjing8",
        "models/farms/farm_prefabs/farm_changjing9"
    };

    public static string[] path_scene_plants =
    {
        "models/plants/yumi_prefab",
        "models/plants/xiaomai_prefab",
        "models/plants/fanqie_prefab",
        "models/plants/xiangrikui_prefab",
        "models/plants/juzi_prefab",
        "models/plants/meigui_prefab",
        "models/plants/wandou_prefab",
        "models/plants/putao_prefab",
        "models/plants/niuyouguo_prefab"
    };


    /// <summary>
    /// Entries 0 and 8 use '-' after tanchu where the rest use '_', and each string must match its
    /// asset exactly.
    /// </summary>
    public static string[] path_factory_stuff_tanchu =
    {
        "ui/art/factorystuff/tanchu-yumi",
        "ui/art/factorystuff/tanchu_xiaomai",
        "ui/art/factorystuff/tanchu_fanqie3",
        "ui/art/factorystuff/tanchu_xiangrikui",
        "ui/art/factorystuff/tanchu_chengzi",
        "ui/art/factorystuff/tanchu_meigui",
        "ui/art/factorystuff/tanchu_wandou",
        "ui/art/factorystuff/tanchu_putao",
        "ui/art/factorystuff/tanchu-niuyouguo"
    };

    public static string[] path_factory_stuff_jiagongchang =
    {
        "ui/art/factorystuff/jiagongchang_baomihua",
        "ui/art/factorystuff/jiagongchang_mianfen",
        "ui/art/factorystuff/jiagongchang_fanqiejiang",
        "ui/art/factorystuff/jiagongchang_kuiguazi",
        "ui/art/factorystuff/jiagongchang_chengzhi",
        "ui/art/factorystuff/jiagongchang_meiguihuashu",
        "ui/art/factorystuff/jiagongchang_wandoulingshi",
        "ui/art/factorystuff/jiagongchang_putaojiu",
        "ui/art/factorystuff/jiagongchang_niuyouguonaixi"
    };

    public static string[] path_overview_icon =
    {
        "ui/art/overviewicon/icon_zuowu_yumi",
        "ui/art/overviewicon/icon_zuowu_xiaomai",
        "ui/art/overviewicon/icon_zuowu_fanqie",
        "ui/art/overviewicon/icon_zuowu_xiangrikui",
        "ui/art/overviewicon/icon_zuowu_chengzi",
        "ui/art/overviewicon/icon_zuowu_meigui",
        "ui/art/overviewicon/icon_zuowu_wandou",
        "ui/art/overviewicon/icon_zuowu_putao",
        "ui/art/overviewicon/icon_zuowu_niuyouguo"
    };

    /// <summary>
    /// Eight entries, the same number as max_auto_reaper_count.
    /// </summary>
    public static string[] path_auto_reaper =
    {
        "models/reapers/zidongshougeji/zidongshougeji1_prefab",
        "models/reapers/zidongshougeji/zidongshougeji2_prefab",
        "models/reapers/zidongshougeji/zidongshougeji3_prefab",
        "models/reapers/zidongshougeji/zidongshougeji4_prefab",
        "models/reapers/zidongshougeji/zidongshougeji5_prefab",
        "models/reapers/zidongshougeji/zidongshougeji6_prefab",
        "models/reapers/zidongshougeji/zidongshougeji7_prefab",
        "models/reapers/zidongshougeji/zidongshougeji8_prefab"
    };

    public static string path_fx_cangkujinggao = "fx/Prefab/fx_sence_cangkujinggao_01";
    public static string path_fx_transport_coin = "fx/Prefab/fx_sence_jinbi_01";
    public static string path_fx_transport_diamond = "fx/Prefab/fx_sence_zuanshi_01";
    public static string path_fx_daoju_che_jiasu_01 = "fx/Prefab/fx_daoju_che_jiasu_01";
    public static string path_fx_banyungong = "fx/Prefab/fx_banyungong";
    public static string path_fx_yunshu_daojishi = "fx/Prefab/fx_yunshu_daojishi";
    public static string path_overview_prefab = "models/farms/farm_prefabs/homeland_overview";
    public static string path_fx_ui_daoju_shengji_fly = "fx/Prefab/fx_ui_daoju_shengji_fly";

    /// <summary>
    /// Each human and animal entry packs three ';'-separated parts: a prefab path, then a name
    /// ending in _idle and one ending in _walk; the bird, car and farm-vehicle entries below hold
    /// only a path with no ';'.
    /// </summary>
    public static string[] path_npc_human =
    {
        "npcs/Prefab/lady1;lady1_idle;lady1_walk",
        "npcs/Prefab/man1;man1_idle;man1_walk",
        "npcs/Prefab/qinglv;qinglv_idle;qinglv_walk"
    };

    public static string[] path_npc_animal =
    {
        "npcs/Prefab/maomao;maomao_idle;maomao_walk",
        "npcs/Prefab/gougou;gougou_idle;gougou_walk",
        "npcs/Prefab/niu;niu_idle;niu_walk",
        "npcs/Prefab/yang;yang_idle;yang_walk"
    };

    public static string[] path_npc_bird =
    {
        "npcs/Prefab/gezi"
    };

    public static string[] path_npc_car =
    {
        "npcs/Prefab/xiaoqiche"
    };

    /// <summary>
    /// Same path as path_transporters[0].
    /// </summary>
    public static string[] path_npc_farmvehicle =
    {
        "models/transporters/yunshuche/yunshuche1_prefab"
    };
}
