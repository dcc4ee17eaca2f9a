/*
 * Holds one task from its config row and moves it through INVALID, ACCEPTED, DONE and COMPLETE,
 * saving every change in zUserData. Init reads the row and resumes the saved state. Tick is meant
 * to be called repeatedly: it accepts the task once its farm is open and marks it done once the
 * measure reaches the target, raising update_tasks on a change. Complete pays the reward only from
 * DONE, then saves COMPLETE and raises got_task_reward. GetProgress and the jump getters feed the
 * display.
 */
using System.Collections.Generic;
using UnityEngine;
using LitJson;

namespace Task
{
    // Ordered: the tracking in zTaskMgr compares states with <.
    public enum TASK_STATE
    {
        INVALID,
        ACCEPTED,
        DONE,
        COMPLETE,
    }

    public enum TASK_JUMP_MODE
    {
        NOT_AVAILABLE = 0,
        HOME,
        FARM,
        FARM_UPGRADE,
        HOST_REAPER_UPGRADE,
        CHALLENGE,
    }

    /// <summary>
    /// One row of data/task (EXP_TASK). Its progress is measured like an achievement of the same
    /// type, its state is kept in zUserData's task states, and Complete grants the reward.
    /// Row: id, farm (0 = host reaper), name, explain, type (an ACHIEVMENT_TYPE), target, gold (seconds
    /// of earnings), diamond, jump (a TASK_JUMP_MODE), jump_param ([farm, farm-props page] or [reaper page]).
    /// </summary>
    public class zTask
    {
        public int id { get; private set; }
        public int farmID { get; private set; }
        public string name { get; private set; }
        public string explain { get; private set; }
        public long gold { get; private set; }
        public int diamond { get; private set; }
        public TASK_STATE curState { get; private set; }

        private int _target;
        private zUserData.AchievementData _measure;
        private TASK_JUMP_MODE _jumpMode;
        private List<float> _jumpParams;

        public void Init(int id, JsonData cfg)
        {
            this.id = id;
            farmID = zUtils.ReadJsonInt(cfg, "farm");
            name = cfg["name"].ToString();
            explain = cfg["explain"].ToString();
            gold = zUtils.ReadJsonLong(cfg, "gold");
            diamond = zUtils.ReadJsonInt(cfg, "diamond");
            _target = zUtils.ReadJsonInt(cfg, "target", 1);
            // A fresh measure of the row's achievement type, whose GetProgressValue is compared
            // with _target in Tick and GetProgress.
            _measure = new zUserData.AchievementData((zUserData.ACHIEVMENT_TYPE)zUtils.ReadJsonInt(cfg, "type"));
            _jumpMode = (TASK_JUMP_MODE)zUtils.ReadJsonInt(cfg, "jump");
            if (cfg.ContainsKey("jump_param"))
            {
                _jumpParams = new List<float>();
                // Each entry is read as a whole number and kept as a float; a row without
                // jump_param leaves the list null, and GetJumpParams then returns null.
                for (int i = 0; i < cfg["jump_param"].Count; ++i)
                    _jumpParams.Add(zUtils.ReadJsonLongByJson(cfg["jump_param"][i]));
            }
            // The saved int is cast straight to TASK_STATE, so a task accepted, done or completed
            // before resumes where it was.
            curState = (TASK_STATE)zUserData.Instance.GetTaskState(id);
        }

        public void Tick()
        {
            // A local copy lets both steps happen in one Tick: an INVALID task whose farm is open
            // and whose measure already meets the target goes straight to DONE, with one save and
            // one event.
            TASK_STATE state = curState;
            // A farm's tasks are taken on once that farm is unlocked; host reaper tasks (farm 0) at once.
            if (state == TASK_STATE.INVALID && (farmID == 0 || zUserData.Instance.IsFarmUnlocked(farmID)))
                state = TASK_STATE.ACCEPTED;
            // With target 5, a progress of 5 gives DONE, while 4 stays ACCEPTED.
            if (state == TASK_STATE.ACCEPTED && _measure.GetProgressValue() >= _target)
                state = TASK_STATE.DONE;
            if (state != curState)
            {
                SetState(state);
                zEventManager.Instance.RaiseEvent(zEventManager.update_tasks, null);
            }
        }

        public void Release()
        {
            _measure = null;
        }

        /// <summary>
        /// Only a DONE task pays, so a second call after the state is saved as COMPLETE returns
        /// false and grants nothing.
        /// </summary>
        public bool Complete(bool isDouble)
        {
            if (curState != TASK_STATE.DONE)
                return false;

            int scale = isDouble ? 2 : 1;
            // The cast binds before the multiply. If the conversion of gold seconds gives 120.7
            // and isDouble is set, the coin is 120 * 2 = 240.
            long coin = (long)zUserData.Instance.Offline_GetCalcMoneyWithTime(gold) * scale;
            // A zero reward is skipped, and no gain event is sent for it.
            if (coin > 0)
            {
                zUserData.Instance.AddMoney(coin);
                zSDKManager.SendEvent(SDKDataEvents.gain_coin, new Dictionary<string, object>() { { "num", coin }, { "type", "task" } });
            }
            if (diamond > 0)
            {
                zUserData.Instance.AddDiamond(diamond * scale);
                zSDKManager.SendEvent(SDKDataEvents.gain_diamond, new Dictionary<string, object>() { { "num", diamond * scale }, { "type", "task" } });
            }
            SetState(TASK_STATE.COMPLETE);
            zEventManager.Instance.RaiseEvent(zEventManager.got_task_reward, null);
            return true;
        }

        public void GetProgress(out float progress, out float totalProgress)
        {
            totalProgress = _target;
            // Progress is capped at the target, so a measure of 7 against a target of 5 shows 5 of
            // 5.
            progress = Mathf.Min(_measure.GetProgressValue(), _target);
        }

        public TASK_JUMP_MODE GetJumpMode()
        {
            return _jumpMode;
        }

        public List<float> GetJumpParams()
        {
            return _jumpParams;
        }

        private void SetState(TASK_STATE state)
        {
            curState = state;
            zUserData.Instance.SetTaskState(id, (int)state);
        }
    }
}
