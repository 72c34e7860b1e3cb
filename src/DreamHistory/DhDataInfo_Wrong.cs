/*
 * One wrong-sheet row, laid out like the first columns of an item row: stage, level, key, then
 * name, image path and description.
 */
using System;
using FlexFramework.Excel;

namespace Zensator.DreamHistory
{
    [Serializable]
    [Table(0)]
    public class DhDataInfo_Wrong : JDataInfo
    {
        [Column(0)] public int Stage;
        [Column(1)] public int Level;
        [Column(2)] public int Key;
        [Column(3)] public string Name;
        [Column(4)] public string ImgPath;
        [Column(5)] public string Desc;
    }
}
