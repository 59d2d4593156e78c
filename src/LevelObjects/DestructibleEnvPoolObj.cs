/*
 * Buckets destructible objects into a 100 by 100 grid of 10-unit cells by x/z position. Every 0.1
 * s it enables the objects in cells less than 8 cells from the local player on both axes. It also
 * disables the cells that were enabled last pass but are now out of range. m_arActiveCells holds
 * every cell that has held an object, and m_arCurrFrameActiveCells the cells enabled on the last
 * pass.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace LevelObjects
{
	public class DestructibleEnvPoolObj : MonoBehaviour
	{
		protected class Cell
		{
			public int x;
			public int y;
			public List<DestructibleEnv> m_arObjects;
			public bool m_bIsActive;
		}

		Cell[,] m_arAllDestructible = new Cell[100,100];
		
		List<Cell> m_arActiveCells = new List<Cell>();
		List<Cell> m_arCurrFrameActiveCells = new List<Cell>();

		private static readonly int iCellSize = 10;
		private static readonly int iCameraSize = 8;
		
		public void Add(DestructibleEnv env)
		{
			// The coordinate is truncated and then integer-divided; e.g. x=57.9 gives 57, then
			// cell 5.
			int x = (int)env.transform.position.x/iCellSize;
			int y = (int)env.transform.position.z/iCellSize;
					
			Cell c;
			if(m_arAllDestructible[x,y] == null)
			{
				c = new Cell();
				m_arAllDestructible[x,y] = c;
				c.x = x;
				c.y = y;	
			}
			else
			{
				c = m_arAllDestructible[x,y];
			}
			
			if(c.m_arObjects == null)
			{
				c.m_arObjects = new List<DestructibleEnv>();
			}
			
			// m_bIsActive only marks that the cell is already listed in m_arActiveCells, so each
			// cell is added once; nothing here clears it.
			if(c.m_bIsActive == false)
			{
				m_arActiveCells.Add(c);
				c.m_bIsActive = true;
			}
			
			m_arAllDestructible[x,y].m_arObjects.Add(env);
			env.SetCellPos(x,y);
		}
		
		public void Remove(DestructibleEnv env)
		{
			// Relies on the indices stored by Add; errors are swallowed and logged only in the
			// editor.
			try
			{
				m_arAllDestructible[env.CellPosX,env.CellPosY].m_arObjects.Remove(env);
			}
			catch(System.Exception err)
			{
				if(Application.isEditor)
				{
					Debug.Log(err.ToString());
				}
			}
		}
		
		// Use this for initialization
		IEnumerator Start () 
		{
			while(true)
			{
				yield return new WaitForSeconds(0.1f);
				UpdateCells();
			}
		}
		
		/// <summary>
		/// Example: a player at x=123 is in cell 12, so cells 5 to 19 stay enabled, and cell 20 is
		/// disabled if it was enabled last pass.
		/// </summary>
		private void UpdateCells()
		{
			if(Core.Game.Instance.Rules == null)
				return;
			
			if(Core.Game.Instance.Rules.LocalPlayer == null)
				return;
			
			Vector3 lastPos = Core.Game.Instance.Rules.LocalPlayer.transform.position;
			
			int x = (int)lastPos.x/iCellSize;
			int y = (int)lastPos.z/iCellSize;
			
			foreach(Cell c in m_arCurrFrameActiveCells)
			{
				int difx = c.x - x;
				int dify = c.y - y;
				difx = difx>0?difx:-difx;
				dify = dify>0?dify:-dify;
				
				if(difx >= iCameraSize || dify >= iCameraSize )
					EnabledCell(c,false);
			}	
			
			// The list is rebuilt from all known cells, and in-range cells are re-enabled on every
			// pass, not only when they newly come into range.
			m_arCurrFrameActiveCells.Clear();
			
			foreach(Cell c in m_arActiveCells)
			{
				int difx = c.x - x;
				int dify = c.y - y;
				
				difx = difx>0?difx:-difx;
				dify = dify>0?dify:-dify;
				
				if(difx < iCameraSize && dify < iCameraSize )
				{
					EnabledCell(c,true);
					m_arCurrFrameActiveCells.Add(c);
				}
			}
		}
		
		
		private void EnabledCell(Cell cell,bool bEnable)
		{
			foreach(DestructibleEnv obj in cell.m_arObjects)
			{
				obj.gameObject.SetActive(bEnable);
			}
		}
	}
}
