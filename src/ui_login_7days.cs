/*
 * Runs a seven-day login reward panel. OnCreate closes at once if all seven rewards are claimed or
 * today's is taken. Otherwise it builds seven day views and refreshes them. The sign button grants
 * the reward for day gotCount+1, records it with OnDailyReward, refreshes and closes. Update
 * closes the panel while a guide is running.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class ui_login_7days : ui_base {

    public static ui_login_7days Instance;

    UnityEngine.UI.Button _btnSign;

    List<ui_login_7days_day> _days = new List<ui_login_7days_day>(7);

    /// <summary>
    /// Wraps one day's node: its signed or unsigned state and its effect objects, chosen from the
    /// claimed count.
    /// </summary>
    public class ui_login_7days_day {

        Transform _stateSigned;
        Transform _stateUnsigned;

        Text _stateUnsignedText;

        public int day { get; private set; }

        List<Transform> _sfxs = new List<Transform>();

        public ui_login_7days_day(Transform trans, int day) {
            _sfxs.Clear();

            this.day = day;

            // Day 7 uses a different hierarchy under "panel", with three icons that each have an
            // effect.
            if (day == 7) {
                for (int i = 0; i < 3; i++) {
                    _sfxs.Add(trans.Find(string.Format("panel/items/icon{0}/sfx", i + 1)));
                }

                _stateSigned = trans.Find("panel/states/signed");
                _stateUnsigned = trans.Find("panel/states/unsigned");
            } else {
                _sfxs.Add(trans.Find("sfx"));

                _stateSigned = trans.Find("states/signed");
                _stateUnsigned = trans.Find("states/unsigned");
            }

            _stateUnsignedText = _stateUnsigned.Find("text").GetComponent<Text>();
        }

        public void Refresh() {
            var explogin = zUserData.Instance.GetExpLogin(this.day);
            _stateUnsignedText.text = explogin.explain;

            int gotCount = zUserData.Instance.GetDailyRewardGotCount();
            // Example with gotCount 2: day 3 is next (effects on, unsigned), days 1-2 show signed,
            // and days 4-7 show unsigned without effects.
            if (gotCount == this.day - 1) {
                for (int i = 0; i < _sfxs.Count; i++) {
                    _sfxs[i].gameObject.SetActive(true);
                }

                _stateSigned.gameObject.SetActive(false);
                _stateUnsigned.gameObject.SetActive(true);
            } else if (gotCount >= this.day) {
                for (int i = 0; i < _sfxs.Count; i++) {
                    _sfxs[i].gameObject.SetActive(false);
                }

                _stateSigned.gameObject.SetActive(true);
                _stateUnsigned.gameObject.SetActive(false);
            } else {
                for (int i = 0; i < _sfxs.Count; i++) {
                    _sfxs[i].gameObject.SetActive(false);
                }

                _stateSigned.gameObject.SetActive(false);
                _stateUnsigned.gameObject.SetActive(true);
            }
        }
    }

    void Awake() {
        Instance = this;
    }

    public override void OnCreate() {
        base.OnCreate();

        if ((zUserData.Instance.GetDailyRewardGotCount() >= 7 || zUserData.Instance.HasGotRewardToday())) {
            DestroyPanel();
            return;
        }

        _btnSign = transform.Find("Button_sign").GetComponent<Button>();
        _btnSign.onClick.AddListener(OnClickBtnSign);

        _days.Clear();
        for (int i = 0; i < 6; i++) {
            // Days 1-6 sit under days/layout; day 7 is added separately below, so list index i
            // holds day i+1.
            _days.Add(new ui_login_7days_day(transform.Find("days/layout/day" + (i + 1)), (i + 1)));
        }
        _days.Add(new ui_login_7days_day(transform.Find("days/day7"), 7));

        Refresh();
    }

    void Update() {
        if(zUIGuideMan.Instance.IsGuiding()){
            DestroyPanel();
        }
    }

    void Refresh() {
        for (int i = 0; i < _days.Count; i++) {
            _days[i].Refresh();
        }
    }

    void OnClickBtnSign() {
        {
            int gotCount = zUserData.Instance.GetDailyRewardGotCount();
            // gotCount+1 is the day being claimed; with 0 claimed, this is day 1.
            zUserData.EXP_LOGIN_VAR reward = zUserData.Instance.GetExpLogin(gotCount + 1);
            //加money
            if (reward.gold > 0) {
                // The gold value is passed through Offline_GetCalcMoneyWithTime and cast to long
                // before being granted.
                long gold = (long)zUserData.Instance.Offline_GetCalcMoneyWithTime(reward.gold);
                zUserData.Instance.AddMoney(gold);
            }

            //加钻石
            if (reward.diamond > 0) {
                zUserData.Instance.AddDiamond(reward.diamond);
            }

            //加2倍双倍
            if (reward.doublebuff > 0) {
                // Any positive doublebuff sets the scale to exactly 2.
                zUserData.Instance.double_price_scale = 2;
                zEventManager.Instance.RaiseEvent(zEventManager.encourage_changed, null);
            }

            //解锁宿主皮肤
            if (reward.hostskin > 0) {
                // Skin ids are narrowed to byte for UnlockSkinDirectly.
                zUserData.Instance.UnlockSkinDirectly(zUserData.SKIN_TYPE.BODY, (byte)reward.hostskin);
            }

            //解锁刀
            if (reward.bladeskin > 0) {
                zUserData.Instance.UnlockSkinDirectly(zUserData.SKIN_TYPE.BLADE, (byte)reward.bladeskin);
            }

            //解锁车
            if (reward.wheelskin > 0) {
                zUserData.Instance.UnlockSkinDirectly(zUserData.SKIN_TYPE.WHEEL, (byte)reward.wheelskin);
            }
        }

        // The claim is recorded only after all grants, then the views refresh before the panel
        // closes.
        zUserData.Instance.OnDailyReward();
        zUIMan.Instance().PlayFullScreenFxGainMoney();

        Refresh();

        DestroyPanel();
    }
}
