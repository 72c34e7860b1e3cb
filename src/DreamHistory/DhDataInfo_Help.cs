/*
 * One row of the help sheet: columns 0 to 4 give stage, key, title, image path and description,
 * and help rows have no level.
 */
using System;
using FlexFramework.Excel;

namespace Zensator.DreamHistory
{
    [Serializable]
    [Table(0)]
    public class DhDataInfo_Help : JDataInfo
    {
        [Column(0)] public int Stage;
        [Column(1)] public int Key;
        [Column(2)] public string Title;
        [Column(3)] public string ImgPath;
        [Column(4)] public string Desc;
    }
}
