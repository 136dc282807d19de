/*
 * Controls a stand's left, centre and right billboard sprites: it shows them with given names,
 * hides them, or destroys them for good.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class StadiumBillboardSection : MonoBehaviour {
	public enum EBillboardPosition
	{
		Left,
		Center,
		Right
	}

	[Serializable]
	public class BillboardMapping {
		public tk2dSprite sprite;
		public EBillboardPosition position;
	}

	public List<BillboardMapping> m_billboards = new List<BillboardMapping>();

	public void SetupBillboards(string left, string center, string right)
	{
		// Only the first mapping for each position is set; a missing position is skipped.
		BillboardMapping mapping = m_billboards.Find(p => p.position == EBillboardPosition.Left);
		if(mapping != null)
		{
			mapping.sprite.gameObject.SetActive(true);
			mapping.sprite.SetSprite(left);
		}
		mapping = m_billboards.Find(p => p.position == EBillboardPosition.Center);
		if (mapping != null)
		{
			mapping.sprite.gameObject.SetActive(true);
			mapping.sprite.SetSprite(center);
		}
		mapping = m_billboards.Find(p => p.position == EBillboardPosition.Right);
		if (mapping != null)
		{
			mapping.sprite.gameObject.SetActive(true);
			mapping.sprite.SetSprite(right);
		}
	}
	
	/// <summary>
	/// Hidden sprites are shown again by a later SetupBillboards call.
	/// </summary>
	public void Disable()
	{
		foreach(BillboardMapping mapping in m_billboards)
		{
			mapping.sprite.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Destroys the sprite objects and empties the list, so later SetupBillboards or Disable calls
	/// do nothing.
	/// </summary>
	public void Remove()
	{
		foreach (BillboardMapping mapping in m_billboards)
		{
			Destroy(mapping.sprite.gameObject);
		}
		m_billboards.Clear();
	}
}
