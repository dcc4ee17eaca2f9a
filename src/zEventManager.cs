/*
 * Dispatches named game events to callbacks through one shared static instance. Handlers are kept
 * in a list per event name. They are added with AddEventHandler, or with
 * AddEventHandlerWithCleaner for automatic removal, and dropped with RemoveHandler or all at once
 * with CleanUp. RaiseEvent wraps the parameter dictionary in a zGameEvent and calls the handlers
 * in registration order. The static strings are the event names used as keys.
 */
using System.Collections.Generic;
using UnityEngine;

public class zEventManager
{
	public delegate void zGameEventHandleFunction(zGameEvent e);

	/// <summary>
	/// Only valid during dispatch: RaiseEvent nulls content afterwards, so a handler that keeps the
	/// event sees null later.
	/// </summary>
	public class zGameEvent
	{
		public Dictionary<string, object> content;
	}

	public class zEventHandler
	{
		public string name;

		public List<zGameEventHandleFunction> mHandleFuncs;
	}

	/// <summary>
	/// Keyed by exact event name; once an entry is made, it stays even when its list empties, until
	/// CleanUp.
	/// </summary>
	private Dictionary<string, zEventHandler> mAllHandlers = new Dictionary<string, zEventHandler>();

	public static string money_changed = "money_changed";

	public static string host_exp_changed = "host_exp_changed";

	public static string host_level_changed = "host_level_changed";

	public static string host_reaper_skin_changed = "host_reaper_skin_changed";

	public static string host_state_changed = "host_state_changed";

	public static string host_auto_changed = "host_auto_changed";

	public static string host_auto_number_change = "host_auto_number_change";

	public static string farm_ready = "farm_ready";

	public static string home_ready = "home_ready";

	public static string new_farm_unlocked = "new_farm_unlocked";

	public static string package_sell_lv_changed = "package_sell_lv_changed";

	public static string box_taken_by_worker = "box_taken_by_worker";

	public static string transport_cd_event = "transport_cd_event";

	public static string transport_state_change_in_cur_scene = "transport_state_change_in_cur_scene";

	public static string transport_levelup_event = "transport_levelup_event";

	public static string encourage_changed = "encourage_changed";

	public static string challenge_changed = "challenge_changed";

	public static string challenge_prgs_changed = "challenge_prgs_changed";

	public static string guide_state_changed = "guide_state_changed";

	public static string gen_a_bag = "gen_a_bag";

	public static string gen_a_box = "gen_a_box";

	public static string ui_open_farm_props = "ui_open_farm_props";

	public static string ui_close_farm_props = "ui_close_farm_props";

	public static string showui_ui_levelup_reward = "showui_ui_levelup_reward";

	public static string toggle_change_trans1 = "toggle_change_trans1";

	public static string toggle_change_trans2 = "toggle_change_trans2";

	public static string toggle_change_auto = "toggle_change_auto";

	public static string ui_open_host_reaper = "ui_open_host_reaper";

	public static string toggle_change_blade = "toggle_change_blade";

	public static string toggle_change_wheel = "toggle_change_wheel";

	public static string worker_first_carry = "worker_first_carry";

	public static string worker_final_carry = "worker_final_carry";

	public static string transporter_leave = "transporter_leave";

	public static string transporter_return = "transporter_return";

	public static string guide_reward_got = "guide_reward_got";

	public static string got_new_farm = "got_new_farm";

	public static string ask_go_home = "ask_go_home";

	public static string ask_go_farm = "ask_go_farm";

	public static string ask_cost_diamond = "ask_cost_diamond";

	public static string ui_open_farm_unlock = "ui_open_farm_unlock";

	public static string encourage_take_effect_fillTrans = "encourage_take_effect_fillTrans";

	public static string sell_box_on_trans = "sell_box_on_trans";

	public static string achievement_reward_event = "achievement_reward_event";

	public static string achievement_red_spot = "achievement_red_spot";

	public static string ui_open_challenge = "ui_open_challenge";

	public static string cur_scene_host_reaper_move_state = "cur_scene_host_reaper_move_state";

	public static string reap_all_start = "reap_all_start";

	public static string reap_all_finish = "reap_all_finish";

	public static string buff_state_changed = "buff_state_changed";

	public static string fast_recall_diamond = "fast_recall_diamond";

	public static string update_tasks = "update_tasks";

	public static string just_completed_challenge = "just_completed_challenge";

	public static string ui_open_taskinfo = "ui_open_taskinfo";

	public static string got_task_reward = "got_task_reward";

	/// <summary>
	/// Single shared instance; handlers stay registered until they are removed or CleanUp runs.
	/// </summary>
	public static zEventManager Instance = new zEventManager();

	public void AddEventHandlerWithCleaner(string event_name, zGameEventHandleFunction handleFunc, zUtils.zCleaner cleaner)
	{
		AddEventHandler(event_name, handleFunc);
		// Removal is deferred to the cleaner, which keeps the same name and delegate so
		// RemoveHandler can match them later.
		cleaner.AddCleanup(delegate
		{
			RemoveHandler(event_name, handleFunc);
		});
	}

	public void AddEventHandler(string event_name, zGameEventHandleFunction handleFunc)
	{
		bool alreadyAdded = false;
		zEventHandler handler;
		if (!mAllHandlers.ContainsKey(event_name))
		{
			handler = new zEventHandler();
			handler.name = event_name;
			handler.mHandleFuncs = new List<zGameEventHandleFunction>();
			// New handlers go to the front, so the list runs from newest to oldest.
			handler.mHandleFuncs.Insert(0, handleFunc);
			mAllHandlers.Add(event_name, handler);
			return;
		}
		List<zGameEventHandleFunction> mHandleFuncs = mAllHandlers[event_name].mHandleFuncs;
		for (int i = 0; i < mHandleFuncs.Count; i++)
		{
			// Delegate Equals compares target and method, so the same method on the same object
			// counts as a duplicate; it is skipped with a warning.
			if (mHandleFuncs[i].Equals(handleFunc))
			{
				alreadyAdded = true;
				break;
			}
		}
		if (!alreadyAdded)
		{
			mAllHandlers[event_name].mHandleFuncs.Insert(0, handleFunc);
			return;
		}
		Debug.LogWarning("handler added multiple times" + handleFunc);
	}

	public void RemoveHandler(string event_name, zGameEventHandleFunction handleFunc)
	{
		if (mAllHandlers.ContainsKey(event_name))
		{
			zEventHandler handler = mAllHandlers[event_name];
			// Walks backwards so RemoveAt doesn't shift unvisited entries; every matching copy is
			// removed, and an unknown name does nothing.
			for (int i = handler.mHandleFuncs.Count - 1; i >= 0; i--)
			{
				if (handler.mHandleFuncs[i].Equals(handleFunc))
				{
					handler.mHandleFuncs.RemoveAt(i);
				}
			}
		}
	}

	public void CleanUp()
	{
		// Drops every handler of every event, including ones still tracked by cleaners; their
		// later removals then find nothing.
		mAllHandlers.Clear();
	}

	public void RaiseEvent(string event_name, Dictionary<string, object> param)
	{
		// With no handlers for the name nothing happens; param may be null and is passed on as is.
		if (mAllHandlers.ContainsKey(event_name))
		{
			zGameEvent gameEvent = new zGameEvent();
			gameEvent.content = param;
			zEventHandler handler = mAllHandlers[event_name];
			// Reverse order over a newest-first list calls the oldest handler first, and a handler
			// that removes itself during dispatch doesn't cause others to be skipped.
			for (int i = handler.mHandleFuncs.Count - 1; i >= 0; i--)
			{
				handler.mHandleFuncs[i](gameEvent);
			}
			gameEvent.content = null;
			gameEvent = null;
		}
	}
}
