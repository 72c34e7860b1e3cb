using UnityEngine;
using System;
using Newtonsoft.Json;
using DG.Tweening;

namespace Zensator.DreamHistory
{
	[Serializable]
	public class DhNetData : JNetData { }

	[Serializable]
	public class DhNetData_GameState : DhNetData { }

	[Serializable]
	public class DhNetData_User : DhNetData
	{
		/// <summary>
		/// Grade defaults to 3, while Class and Number default to -1.
		/// </summary>
		public int HighScore = 0;
		public int TopDifficulty = 0;
		public string UserId = "";
		public string Password = "";
		public string School = "";
		public int Grade = 3;
		public int Class = -1;
		public string Name = "";
		public int Number = -1;
		public string MyTeacher = "";
	}

	/// <summary>
	/// Wrong_* fields hold the decoy row paired with this item. ItemKey links to the item table.
	/// </summary>
	[Serializable]
	public class DhNetData_Item : DhNetData
	{
	    public string        ItemID;            // 아이템 고유번호
		public eItemType     ItemType;          // 아이템 대분류 유형
		public int           Count;             // 소유한 아이템 개수
	    public int           MaxCount;          // 소유 가능한 최대 개수
		public int           ItemKey;           // Data info에서 보유한 아이템 Data
	    public string        ItemName;          // 아이템 이름
	    public string        ItemImgPath;       // 아이템 스프라이트 이름  안보이일 때
	    public string        RealImgPath;       // 본래 스프라이트 이름    보일 때
	    public int           Wrong_Key;         // 가짜 테이블 데이터 키
	    public string        Wrong_ImgPath;     // 가짜 아이템 스프라이트 안보이일 때
	    public string        Wrong_RealImgPath; // 보일 때
	    public string        Wrong_Descript;    // 가짜 아이템 설명
	}
}
