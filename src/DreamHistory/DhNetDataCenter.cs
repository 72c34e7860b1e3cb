/*
 * Holds game-wide state as static fields shared by the lobby, stage and list code: score and timer
 * for the current level, server-shaped records, and the stage and level numbers. Nothing here
 * resets by itself; InitGameLevel clears only the score and the timer.
 */
using System.Collections.Generic;
using UnityEngine;


namespace Zensator.DreamHistory
{
    public static class DhNetDataCenter
    {
        #region Virtual Data

        public static int Score = 0;
        public static float GameTimer = 0f;
        public static eGameState GameState;

        public static void InitVirtualDatas()
        {
            // Each call appends another test entry without checking for duplicates.
            NetItems.Add(new DhNetData_Item() { ItemID = "TestItem01", Count = 1, });
        }

        public static void InitGameLevel(float gameTime)
        {
            Score = 0;
            GameTimer = gameTime;
        }

        #endregion

        #region Net Datas

        public static DhNetData_User NetUser = new DhNetData_User();
        public static DhNetData_GameState NetGameState = new DhNetData_GameState();
        public static List<DhNetData_Item> NetItems = new List<DhNetData_Item>();

        #endregion

        #region State Value

        public static int Stage = 1;
        /// <summary>
        /// GameLevel counts from 1; the stage code indexes its level array with GameLevel - 1.
        /// </summary>
        public static int GameLevel = 1;
        public static int Diamond = 0;
        public static int Diamond_Red = 0;

        #endregion
        
    }
}
