/*
 * Selects one mission strategy from a server response and forwards the menu's mission requests
 * (modal, notice, pending count, next-mission flag) to it. Initialize reads the mission kind,
 * stores the response in the user data for that kind and builds the matching private subclass. A
 * null response or an unknown kind gets MissionNone. MissionBase supplies do-nothing defaults, and
 * each subclass overrides only what its kind needs. Initialize must run before any forwarding
 * method, because mission starts out null.
 */
using System.Collections.Generic;
using UnityEngine;

public class MissionController
{
    public enum MissionKind
    {
        None = 0,   // なし
        Weekly = 1, // 週替わりミッション
        Event = 2,  // イベント
        Daily = 3,  // デイリー
    }

    private MissionBase mission;

    public MissionKind enableMissionKind { get; private set; }

    public void Initialize()
    {
        Initialize(null);
    }

    public void Initialize(Dictionary<string, object> response)
    {
        // A null response resets only the strategy; enableMissionKind keeps whatever value it
        // already had.
        if (response == null)
        {
            mission = new MissionNone();
            return;
        }

        // The value is converted through ToString and int.Parse, so a boxed number and a numeric
        // string both work. A missing key throws KeyNotFoundException, and non-numeric text throws
        // FormatException. A number outside the enum, such as 5, still casts and falls to the
        // default branch.
        enableMissionKind = (MissionKind)int.Parse(response[Api.Key.MissionKind].ToString());
        switch (enableMissionKind)
        {
            case MissionKind.Event:
                // User data is updated before the strategy is built because the subclasses'
                // MissionFeedCount reads GameData.userData and not the response.
                GameData.userData.SetEventMissionInfo(response);
                mission = new EventMission(response);
                break;
            case MissionKind.Daily:
                GameData.userData.SetDailyMissionInfo(response);
                mission = new DailyMission(response);
                break;
            case MissionKind.Weekly:
                GameData.userData.SetMissionInfo(response);
                mission = new Mission(response);
                break;
            default:
                mission = new MissionNone();
                break;
        }
    }

    public void OpenMissionModal(GameObject go)
    {
        mission.OpenMissionModal(go);
    }

    public GameObject OpenMissionNotice(GameObject go)
    {
        return mission.OpenMissionNotice(go);
    }

    public int MissionFeedCount()
    {
        return mission.MissionFeedCount();
    }

    public bool IsNextMissionModal()
    {
        return mission.IsNextMissionModal();
    }

    /// <summary>
    /// This compares against the active strategy's kind, not enableMissionKind, so after
    /// Initialize(null) only None matches.
    /// </summary>
    public bool IsEnableMission(MissionKind missionKind)
    {
        return mission.CurrentMissionKind() == missionKind;
    }

    /// <summary>
    /// The base strategy does nothing on open, returns no notice object, reports zero pending
    /// missions and never asks for a next-mission modal.
    /// </summary>
    private abstract class MissionBase
    {
        public abstract MissionKind CurrentMissionKind();

        public virtual void OpenMissionModal(GameObject parent)
        {
        }

        public virtual GameObject OpenMissionNotice(GameObject parent)
        {
            return null;
        }

        public virtual int MissionFeedCount()
        {
            return 0;
        }

        public virtual bool IsNextMissionModal()
        {
            return false;
        }
    }

    private class MissionNone : MissionBase
    {
        public override MissionKind CurrentMissionKind()
        {
            return MissionKind.None;
        }

        /// <summary>
        /// Even with no mission kind, the button opens the regular Mission dialog.
        /// </summary>
        public override void OpenMissionModal(GameObject parent)
        {
            DialogController.Open(parent, "Mission/Mission", true);
        }

        public override int MissionFeedCount()
        {
            return 0;
        }
    }

    private class Mission : MissionBase
    {
        /// <summary>
        /// This is set from the response's notice flag and cleared when the notice dialog opens, so
        /// IsNextMissionModal stays true only until the first OpenMissionNotice call.
        /// </summary>
        private bool missionNotice;

        public Mission(Dictionary<string, object> response__)
        {
            if (response__.ContainsKey(Api.Key.MissionNotice))
            {
                // Only a value of exactly 1 turns the notice on; a missing key leaves it false.
                missionNotice = ObjectExtensions.ToInt(response__[Api.Key.MissionNotice]) == 1 ? true : false;
            }
        }

        public override MissionKind CurrentMissionKind()
        {
            return MissionKind.Weekly;
        }

        public override void OpenMissionModal(GameObject parent)
        {
            DialogController.Open(parent, "Mission/Mission", true);
        }

        public override GameObject OpenMissionNotice(GameObject parent)
        {
            // The flag is cleared before the dialog opens, so each response's notice is shown
            // once.
            missionNotice = false;
            return DialogController.Open(parent, "Mission/NextMission", true);
        }

        public override int MissionFeedCount()
        {
            Dictionary<string, object> missionList = GameData.userData.GetMissionList();
            int missionListCnt = missionList.Count;

            int currentMissionKey = GameData.userData.GetCurrentMission();
            // The pending count is the list size minus the current mission key. For example, 10
            // missions with current key 7 gives 3, and a key above the count gives a negative
            // number.
            int feedMissionNum = missionListCnt - currentMissionKey;

            return feedMissionNum;
        }

        public override bool IsNextMissionModal()
        {
            if (missionNotice)
            {
                return true;
            }

            return false;
        }
    }

    private class EventMission : MissionBase
    {
        /// <summary>
        /// Nothing is kept from the response; the feed count comes from
        /// GameData.userData.eventMissionData.
        /// </summary>
        public EventMission(Dictionary<string, object> response__)
        {
        }

        public override MissionKind CurrentMissionKind()
        {
            return MissionKind.Event;
        }

        public override void OpenMissionModal(GameObject parent)
        {
            DialogController.Open(parent, "EventMission/EventMissionTop2", true);
        }

        public override int MissionFeedCount()
        {
            return GameData.userData.eventMissionData.GetMissionFeed();
        }
    }

    private class DailyMission : MissionBase
    {
        /// <summary>
        /// This has the same notice rule as the weekly Mission: it is set only by a value of 1 and
        /// cleared when the notice opens.
        /// </summary>
        private bool missionNotice;

        public DailyMission(Dictionary<string, object> response__)
        {
            if (response__.ContainsKey(Api.Key.MissionNotice))
            {
                missionNotice = ObjectExtensions.ToInt(response__[Api.Key.MissionNotice]) == 1 ? true : false;
            }
        }

        public override MissionKind CurrentMissionKind()
        {
            return MissionKind.Daily;
        }

        public override void OpenMissionModal(GameObject parent)
        {
            DialogController.Open(parent, "DailyMission/DailyMission", true);
        }

        public override int MissionFeedCount()
        {
            int count = 0;

            // Every entry value in the stored mission list must be a dictionary, or the cast
            // throws InvalidCastException.
            Dictionary<string, object> missionInfo = (Dictionary<string, object>)GameData.userData.additionalStore[Api.Key.MissionList];
            foreach (var pair in missionInfo)
            {
                Dictionary<string, object> d = (Dictionary<string, object>)pair.Value;

                // An entry counts when its IsCleared value differs from MissionState.IsClear. For
                // example, three daily missions with one cleared give 2.
                if (d.IsMatch
                (
                    Api.Key.IsCleared, 
                    v => v.ToString() != MissionState.IsClear
                ))
                {
                    count++;
                }
            }

            return count;
        }

        public override GameObject OpenMissionNotice(GameObject parent)
        {
            missionNotice = false;
            return DialogController.Open(parent, "DailyMission/DailyNextMission", true);
        }

        public override bool IsNextMissionModal()
        {
            if (missionNotice)
            {
                return true;
            }

            return false;
        }
    }
}
