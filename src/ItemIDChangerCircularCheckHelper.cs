/*
 * Walks an ID replacement map, where each ID lists the IDs it changes to, depth-first to detect
 * cycles. usedIDs holds only the current path: an ID is added before its targets are visited and
 * removed afterwards, so a cycle shows up as revisiting an ID already on the path. Both public
 * methods reset this state before each walk, so an instance can be reused for sequential calls.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using System.Linq;

namespace Dorlania.CYTETEC.PrintCreator.Search
{
	internal class ItemIDChangerCircularCheckHelper
	{
		private Dictionary<string, List<string>> changerDictionary;
		private HashSet<string> usedIDs;
		private string firstID;
		private bool returnsItemID;
		
		public ItemIDChangerCircularCheckHelper(Dictionary<string, List<string>> changerDictionary)
		{
			this.changerDictionary = changerDictionary;
		}
		
		public bool IsCircular(string itemID, string prevID)
		{
			// 利用初期化
			this.usedIDs = new HashSet<string>();
			this.firstID = null;
			this.returnsItemID = false;
			
			return this.isCircular(itemID, prevID);
		}
		
		public bool ReturnsItemID(string itemID, string prevID)
		{
			// 利用初期化
			this.usedIDs = new HashSet<string>();
			this.firstID = itemID;
			this.returnsItemID = false;
			
			// 実行
			this.isCircular(itemID, prevID);
			
			return this.returnsItemID;
		}
		
		private bool isCircular(string itemID, string prevID)
		{
			// 直前IDは除く
			if (string.Equals(itemID, prevID))
				return false;
			
			// 再帰によって同じIDが２回以上使われたかどうか
			if (this.usedIDs.Contains(itemID))
			{
				// Set only in ReturnsItemID mode, when a path leads back to the starting ID, for
				// example A→B→C→A.
				if (this.firstID != null && string.Equals(itemID, firstID))
					this.returnsItemID = true;
				return true;
			}
			
			List<string> changeItemIDs;
			if (!this.changerDictionary.TryGetValue(itemID, out changeItemIDs))
			{
				// これ以上置き換えは無い
				return false;
			}
			
			bool anyCircular = false;
			this.usedIDs.Add(itemID);
			// Every branch is walked even after a cycle is found, so any branch can still set
			// returnsItemID.
			foreach (string anotherItemID in changeItemIDs)
			{
				// 変更先がまだあればさらに再帰
				if (this.isCircular(anotherItemID, itemID))
				{
					anyCircular = true;
					// ループなのでreturnしない
				}
			}
			this.usedIDs.Remove(itemID);
			
			return anyCircular;
		}
	}
}
