/*
 * One item-sheet row: stage and level place it and Key identifies it. Further columns hold two
 * names, a maximum count, a type, two image paths, float parameters and a description.
 */
using System;
using FlexFramework.Excel;

namespace Zensator.DreamHistory
{
    [Serializable]
    [Table(0)]
    public class DhDataInfo_Item : JDataInfo
    {
        [Column(0)] public int Stage;
        [Column(1)] public int Level;
        [Column(2)] public int Key;
        [Column(3)] public string NameKR;
        [Column(4)] public string NameEn;
        [Column(5)] public int MaxCount;
        [Column(6)] public int ItemType;
        [Column(7)] public string ImgPath;
        [Column(8)] public string RealImgPath;
        [Column(9)] public float[] Params;
        [Column(10)] public string Desc;
    }
}
