/*
 * Lists a row's billboard sprites, each tagged with a size that the pitch builder uses to pick the
 * list its name comes from.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
public class PitchBillboardRow : MonoBehaviour {

	public enum EPitchBillboardSize
	{
		Small,
		Medium,
		Large,
		ExtraLarge
	}

	[Serializable]
	public class BillboardMapping
	{
		public tk2dSprite sprite;
		public EPitchBillboardSize size;
	}

	public List<BillboardMapping> m_mappings = new List<BillboardMapping>();
}
