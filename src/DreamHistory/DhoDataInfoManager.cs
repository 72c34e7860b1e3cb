/*
 * Single-table manager for DhoDataInfo_Item records keyed by Key, with the same Excel import,
 * post-load hook and clone steps as DhDataInfoManager. Instance casts the base type's _instance,
 * so it is null whenever that field holds another manager type.
 */
using Zensator.Network;
using UnityEngine;
using System.Collections.Generic;
using FlexFramework.Excel;
using System;

namespace Zensator.DreamHistory
{
    [Serializable]
    public class DhoDataInfoManager : JDataInfoManager
    {
        Dictionary<int, DhoDataInfo_Item> _itemData = new Dictionary<int, DhoDataInfo_Item>();

        public static DhoDataInfoManager Instance { get { return _instance as DhoDataInfoManager; } }
        public static Dictionary<int, DhoDataInfo_Item> ItemDatas { get { return Instance._itemData; } }

        protected DhoDataInfoManager() { }

        public override void Clear()
        {
            base.Clear();

            _itemData.Clear();
        }

        public static DhoDataInfo_Item FindItem(int itemKey)
        {
            if (!ItemDatas.TryGetValue(itemKey, out var info))
                Debug.Log($"DhoDataInfoManager::FindItem - [ItemKey: {itemKey}] is not Valid !!");
            return info;
        }

        /// <summary>
        /// Unlike DhDataInfoManager.LoadAll, this neither creates nor clears the instance.
        /// _instance must already be set, or the call throws NullReferenceException, and the bytes
        /// are read into whatever it holds.
        /// </summary>
        public static void LoadAll(TextAsset jsonText)
        {
            _instance.ReadAllBinaryDataInfos(jsonText.bytes);
        }

        public override void ImportExcelDatas(WorkBook workBook)
        {
            System.Action<DhoDataInfo_Item> addItemInfo = di =>
            {
                if (!_itemData.TryGetValue(di.Key, out _))
                {
                    _itemData.Add(di.Key, di);
                }
                else
                {
                    Debug.LogError($"DhoDataInfoManager::ImportExcelDatas - [ItemKey: {di.Key} | ItemName: {di.NameKR}] !!");
                }
            };

            // A repeated Key keeps the first row and logs an error for the later one.
            LoadExcelSheet<DhoDataInfo_Item>(workBook, "Item").ForEach(addItemInfo);
        }

        public override void OnLoad()
        {
            foreach (var di in _itemData)
            {
                di.Value.OnDeserialized();
            }
        }

        public override void CloneDataInfos(JDataInfoManager src)
        {
            // Shares the source's dictionary rather than copying it.
            _itemData = ((DhoDataInfoManager)src)._itemData;
        }
    }
}
