/*
 * One story-sheet row. Unlike the other sheets, Key comes first in column 0, followed by stage,
 * level, title, subtitle, image path and description.
 */
using System;
using FlexFramework.Excel;

namespace Zensator.DreamHistory
{
    [Serializable]
    [Table(0)]
    public class DhDataInfo_Story : JDataInfo
    {
		[Column(0)] public int Key;
        [Column(1)] public int Stage;
        [Column(2)] public int Level;
		[Column(3)] public string Title;
		[Column(4)] public string SubTitle;
        [Column(5)] public string ImgPath;
        [Column(6)] public string Desc;
    }
}
