/*
 * Holds every task from the EXP_TASK array of the task config in a lazily created singleton, keyed
 * by task id. Each Tick advances all tasks, recounts completed ones, picks one DONE or ACCEPTED
 * task to track, and shows or closes the task tip and info UI to match. CompleteTask and
 * GetTaskState look tasks up by id and log unknown ids. Init must run before Tick for any task to
 * be loaded.
 */
using System.Collections.Generic;
using UnityEngine;
using LitJson;

namespace Task
{
    public class zTaskMgr
    {
        private static zTaskMgr _instance = null;
        public static zTaskMgr instance
        {
            get
            {
                if(_instance == null)
                    _instance = new zTaskMgr();

                return _instance;
            }
        }

        private static string TASK_UI_TIP_PATH = "ui/prefabs/ui_tasktip";
        private static string TASK_UI_INFO_PATH = "ui/prefabs/ui_taskinfo";

        private int _completeCount = 0;
        private Dictionary<int, zTask> _tasks = new Dictionary<int, zTask>();
    
        public zTask curTrackingTask { get; private set; }


        private zTaskMgr()
        {

        }

        /// <summary>
        /// Clears first, so calling Init again reloads the config instead of piling onto the old
        /// tasks.
        /// </summary>
        public void Init()
        {
            _tasks.Clear();

            JsonData taskCfg = zData.GetTaskCfg();

            JsonData expTasks = taskCfg["EXP_TASK"];
            int count = expTasks.Count;
            for(int i = 0; i < count; ++i)
            {
                JsonData task = expTasks[i];
                var newtask = new zTask();
                int id = (int)task["id"];
                newtask.Init(id, task);
                // Dictionary.Add throws on a repeated id, so duplicate ids in the config stop the
                // load partway.
                _tasks.Add(id, newtask);
            }
        }

        public void Tick()
        {
            // Recounted from zero each tick, so it reflects only the states seen in this pass.
            _completeCount = 0;
            foreach(var task in _tasks.Values)
            {
                task.Tick();

                // The tracked task is not reset per tick, so the task kept from earlier ticks is
                // the baseline each candidate must beat.
                if(task.curState == TASK_STATE.DONE || task.curState == TASK_STATE.ACCEPTED)
                {
                    if(curTrackingTask == null)
                        curTrackingTask = task;
                    else
                    {
                        // When a farm is current and the tracked task belongs to another farm, a
                        // task on the current farm takes over. Otherwise the higher farmID wins,
                        // with ties going to the higher state value. Example: tracked farm 2,
                        // current farm 3, candidate farm 3 switches tracking.
                        int curFarmId = zGameLogic.Instance().GetCurFarmID();
                        if(curFarmId > 0)
                        {
                            if(curTrackingTask.farmID != curFarmId)
                            {
                                if(task.farmID == curFarmId)
                                {
                                    curTrackingTask = task;
                                }
                                else
                                {
                                    if(curTrackingTask.farmID < task.farmID)
                                        curTrackingTask = task;
                                    else if(curTrackingTask.farmID == task.farmID && curTrackingTask.curState < task.curState)
                                        curTrackingTask = task;
                                }
                            }
                            else
                            {
                                // The tracked task already belongs to the current farm, so only a
                                // task on that same farm with a higher state value replaces it.
                                if(curTrackingTask.farmID == task.farmID && curTrackingTask.curState < task.curState)
                                    curTrackingTask = task;
                            }
                        }
                        else
                        {
                            // No current farm (id 0 or below): the higher farmID wins, with ties
                            // going to the higher state value.
                            if(curTrackingTask.farmID < task.farmID)
                                curTrackingTask = task;
                            else if(curTrackingTask.farmID == task.farmID && curTrackingTask.curState < task.curState)
                                curTrackingTask = task;
                        }
                    }
                }
                else if(task.curState == TASK_STATE.COMPLETE)
                    _completeCount++;
            }

            // Catches a task kept from an earlier tick whose state has since moved past DONE or
            // ACCEPTED.
            if (curTrackingTask != null 
                && curTrackingTask.curState != TASK_STATE.DONE && curTrackingTask.curState != TASK_STATE.ACCEPTED)
                curTrackingTask = null;

            zUIMan uiMan = zUIMan.Instance();
            // The IsShow checks keep the UI from being reopened or reclosed on every tick.
            if(zUserData.Instance.IsTaskUIUnlock() && curTrackingTask != null)
            {
                if(!uiMan.IsShow(TASK_UI_TIP_PATH))
                {
                    uiMan.ShowUI(TASK_UI_TIP_PATH);
                }
            }
            else
            {
                if (uiMan.IsShow(TASK_UI_TIP_PATH))
                    uiMan.CloseUI(TASK_UI_TIP_PATH);
                if (uiMan.IsShow(TASK_UI_INFO_PATH))
                    uiMan.CloseUI(TASK_UI_INFO_PATH);
            }
        }

        public void Release()
        {
            foreach(var task in _tasks.Values)
            {
                task.Release();
            }

            _tasks.Clear();
        }

        public void CompleteTask(int id, bool isDouble)
        {
            zTask task;
            if (_tasks.TryGetValue(id, out task))
            {
                // The analytics event is sent only when Complete reports success.
                if(task.Complete(isDouble))
                {
                    string eventName = SDKDataEvents.task_complete;
                    Dictionary<string, object> values = new Dictionary<string, object>();
                    values.Add("taskid", id.ToString());
                    zSDKManager.SendEvent(eventName, values);
                }
            }
            else
            {
                Debug.Log("Failed to get task by id: " + id);
            }
        }

        public TASK_STATE GetTaskState(int id)
        {
            zTask task;
            if (_tasks.TryGetValue(id, out task))
            {
                return task.curState;
            }
            else
            {
                Debug.Log("Failed to get task by id: " + id);
                // Unknown ids map to INVALID instead of throwing.
                return TASK_STATE.INVALID;
            }
        }
    }
}
