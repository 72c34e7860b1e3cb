/*
 * One item-sheet row for this manager: key, Korean and English names, float parameters and a
 * description, with no stage or level.
 */
using System;
using FlexFramework.Excel;

namespace Zensator.DreamHistory
{
    [Serializable]
    [Table(0)]
    public class DhoDataInfo_Item : JDataInfo
    {
        [Column(0)] public int Key;
        [Column(1)] public string NameKR;
        [Column(2)] public string NameEn;
        [Column(3)] public float[] Params;
        [Column(4)] public string Desc;
    }
}
