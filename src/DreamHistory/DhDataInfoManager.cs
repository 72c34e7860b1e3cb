/*
 * Keeps four integer-keyed lookup tables of game data: items, help entries, story entries and
 * wrong entries. LoadAll creates the shared instance when none exists, clears it and reads the
 * asset's bytes into it. ImportExcelDatas fills the tables from workbook sheets, and OnLoad lets
 * each record finish its setup. The static finders read through Instance, which casts the base
 * type's _instance, so they work only while that field holds a DhDataInfoManager. Stage and level
 * searches scan every entry and return lists, while key lookups return one record or null.
 */
using Zensator.Network;
using UnityEngine;
using System.Collections.Generic;
using FlexFramework.Excel;
using System;

namespace Zensator.DreamHistory
{
    [Serializable]
    public class DhDataInfoManager : JDataInfoManager
    {
        Dictionary<int, DhDataInfo_Item> _itemData = new Dictionary<int, DhDataInfo_Item>();
        Dictionary<int, DhDataInfo_Help> _helpData = new Dictionary<int, DhDataInfo_Help>();
        Dictionary<int, DhDataInfo_Story> _storyData = new Dictionary<int, DhDataInfo_Story>();
        Dictionary<int, DhDataInfo_Wrong> _wrongData = new Dictionary<int, DhDataInfo_Wrong>();

        public static DhDataInfoManager Instance { get { return _instance as DhDataInfoManager; } }
        public static Dictionary<int, DhDataInfo_Item> ItemDatas { get { return Instance._itemData; } }
        public static Dictionary<int, DhDataInfo_Help> HelpDatas { get { return Instance._helpData; } }
        public static Dictionary<int, DhDataInfo_Story> StoryDatas { get { return Instance._storyData; } }
        public static Dictionary<int, DhDataInfo_Wrong> WrongDatas { get { return Instance._wrongData; } }

        protected DhDataInfoManager() { }

        /// <summary>
        /// Only the item table is emptied here; the help, story and wrong tables keep any entries
        /// they already had.
        /// </summary>
        public override void Clear()
        {
            base.Clear();

            _itemData.Clear();
        }

        /// <summary>
        /// An unknown key logs a message and returns null, because the out value stays at the
        /// default for a class.
        /// </summary>
        public static DhDataInfo_Item FindItem(int itemKey)
        {
            DhDataInfo_Item info;
            if (!ItemDatas.TryGetValue(itemKey, out info))
                Debug.Log($"DhDataInfoManager::FindItem - [ItemKey: {itemKey}] is not Valid !!");
            return info;
        }

        public static DhDataInfo_Wrong FindWorngItem(int itemKey)
        {
            DhDataInfo_Wrong info;
            if (!WrongDatas.TryGetValue(itemKey, out info))
                Debug.Log($"DhDataInfoManager::FindItem - [ItemKey: {itemKey}] is not Valid !!");
            return info;
        }

        /// <summary>
        /// Scans every item and keeps those whose stage and level both match, in dictionary order.
        /// With no match it logs and returns an empty list, never null.
        /// </summary>
        public static List<DhDataInfo_Item> FindItemsInStage(int stage, int level)
        {
            var items = new List<DhDataInfo_Item>();
            foreach (var di in ItemDatas)
            {
                if (di.Value.Stage == stage && di.Value.Level == level)
                    items.Add(di.Value);
            }
            if (items.Count == 0)
                Debug.Log($"DhDataInfoManager::FindItemsInStage - [stage: {stage}] is not Valid !!");
            return items;
        }

        /// <summary>
        /// Applies the same stage-and-level filter as FindItemsInStage to the story table.
        /// </summary>
        public static List<DhDataInfo_Story> FindStroyData(int stage, int level)
        {
            var StoryData = new List<DhDataInfo_Story>();
            foreach (var di in StoryDatas)
            {
                if (di.Value.Stage == stage && di.Value.Level == level)
                    StoryData.Add(di.Value);
            }
            if (StoryData.Count == 0)
                Debug.Log($"DhDataInfoManager::StroyDatainf - [stage: {stage}] is not Valid !!");
            return StoryData;
        }

        /// <summary>
        /// When the table was filled by ImportExcelDatas, each dictionary key equals its record's
        /// Key, so the list holds zero or one entry. An empty result is not logged.
        /// </summary>
        public static List<DhDataInfo_Wrong> FindWorngData(int DataKey)
        {
            var WrongData = new List<DhDataInfo_Wrong>();
            foreach (var di in WrongDatas)
            {
                if (di.Value.Key == DataKey)
                    WrongData.Add(di.Value);
            }
             
            return WrongData;
        }

        /// <summary>
        /// Counts across all levels of the stage: with 3 items at level 1 and 4 at level 2 of stage
        /// 2, the result is 7.
        /// </summary>
        public static int GetFindItemCountInStage(int stage)
        {
            int cnt = 0;
            foreach (var di in ItemDatas)
            {
                if (di.Value.Stage == stage)
                    cnt++;
            }
            return cnt;
        }

        /// <summary>
        /// Filters by stage only, since help entries have no level, and does not log an empty
        /// result.
        /// </summary>
        public static List<DhDataInfo_Help> FindHelpDataInStage(int stage)
        {
            var items = new List<DhDataInfo_Help>();
            foreach (var di in HelpDatas)
            {
                if (di.Value.Stage == stage)
                    items.Add(di.Value);
            }
            return items;
        }

        public static void LoadAll(TextAsset jsonText)
        {
            var useoldbi = 1;

            // The instance is created once and reused, so later calls reload into the same object.
            if (_instance == null)
                _instance = new DhDataInfoManager();

            // Clearing first keeps item entries from an earlier load out of the new one.
            _instance.Clear();
            if (useoldbi == 1)
                _instance.ReadAllBinaryDataInfos(jsonText.bytes);
            else
                _instance.ReadAllJsonText(jsonText.text);
        }

        /// <summary>
        /// Reads the "Item", "Help", "Story" and "Wrong" sheets in that order. Within each table a
        /// repeated key keeps the first row and logs an error for the later one.
        /// </summary>
        public override void ImportExcelDatas(WorkBook workBook)
        {
            System.Action<DhDataInfo_Item> addItemInfo = di =>
            {
                // Checking first keeps Add from throwing ArgumentException on a duplicate key.
                if (!_itemData.TryGetValue(di.Key, out _))
                {
                    _itemData.Add(di.Key, di);
                }
                else
                {
                    Debug.LogError($"DhoDataInfoManager::ImportExcelDatas - [ItemKey: {di.Key} | ItemName: {di.NameKR}] !!");
                }
            };

            LoadExcelSheet<DhDataInfo_Item>(workBook, "Item").ForEach(addItemInfo);

            System.Action<DhDataInfo_Help> addHelpInfo = di =>
            {
                if (!_helpData.TryGetValue(di.Key, out _))
                {
                    _helpData.Add(di.Key, di);
                }
                else
                {
                    Debug.LogError($"DhoDataInfoManager::ImportExcelDatas - [DataKey: {di.Key} | DataTitle: {di.Title}] !!");
                }
            };

            System.Action<DhDataInfo_Story> addStroyInfo = di =>
            {
                if (!_storyData.TryGetValue(di.Key, out _))
                {
                    _storyData.Add(di.Key, di);
                }
                else
                {
                    Debug.LogError($"DhoDataInfoManager::ImportExcelDatas - [DataKey: {di.Key} | DataTitle: {di.Title}] !!");
                }
            };

            System.Action<DhDataInfo_Wrong> addWrongInfo = di =>
            {
                if (!_wrongData.TryGetValue(di.Key, out _))
                {
                    _wrongData.Add(di.Key, di);
                }
                else
                {
                    Debug.LogError($"DhoDataInfoManager::ImportExcelDatas - [DataKey: {di.Key} | DataTitle: {di.Name}] !!");
                }
            };

            LoadExcelSheet<DhDataInfo_Help>(workBook, "Help").ForEach(addHelpInfo);
            LoadExcelSheet<DhDataInfo_Story>(workBook, "Story").ForEach(addStroyInfo);
            LoadExcelSheet<DhDataInfo_Wrong>(workBook, "Wrong").ForEach(addWrongInfo);

        }

        /// <summary>
        /// Runs each record's OnDeserialized hook across all four tables after loading.
        /// </summary>
        public override void OnLoad()
        {
            foreach (var di in _itemData)
            {
                di.Value.OnDeserialized();
            }
            foreach (var di in _helpData)
            {
                di.Value.OnDeserialized();
            }
            foreach (var di in _storyData)
            {
                di.Value.OnDeserialized();
            }
            foreach (var di in _wrongData)
            {
                di.Value.OnDeserialized();
            }
        }

        /// <summary>
        /// The dictionaries are shared by reference, not copied, so later changes through either
        /// manager show in both. A source of another manager type throws InvalidCastException.
        /// </summary>
        public override void CloneDataInfos(JDataInfoManager src)
        {
            _itemData = ((DhDataInfoManager)src)._itemData;
            _helpData = ((DhDataInfoManager)src)._helpData;
            _storyData = ((DhDataInfoManager)src)._storyData;
            _wrongData = ((DhDataInfoManager)src)._wrongData;
        }
    }
}
