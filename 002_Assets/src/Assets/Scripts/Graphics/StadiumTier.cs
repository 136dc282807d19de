/*
 * Instantiates a stadium tier's section prefabs at their mapped transforms and sorts the
 * instances' components into typed lists. The section lists stay empty until Build runs. Calling
 * Build again destroys the previous instances and rebuilds. SetSide then tags every seat section
 * from the latest build.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class StadiumTier : MonoBehaviour
{
    public Transform m_centerTop = null;
    public Transform m_centerBottom = null;
    public Transform m_centerLeft = null;
    public Transform m_centerRight = null;

    [Serializable]
    public class PrefabTransformMapping
    {
		/// <summary>
		/// Each prefab is instantiated once per Build, under m_transform.
		/// </summary>
		public GameObject m_prefab = null;
		public Transform m_transform = null;
    }

    public List<PrefabTransformMapping> m_sectionPrefabs = new List<PrefabTransformMapping>();
    
    public Transform CenterTop
    {
        get { return m_centerTop; }
    }

    public Transform CenterBottom
    {
        get { return m_centerBottom; }
    }

    public Transform CenterLeft
    {
        get { return m_centerLeft; }
    }

    public Transform CenterRight
    {
        get { return m_centerRight; }
    }

    private List<StadiumSection> m_seatSections = new List<StadiumSection>();

    /// <summary>
    /// Returns the live list, which Build clears and refills, so holders of it see every rebuild.
    /// </summary>
    public List<StadiumSection> SeatSections
    {
        get { return m_seatSections; }
    }

    public List<StadiumBillboardSection> BillboardSections
    {
        get { return m_billboardSections; }
    }

    public List<StadiumPavement> PavementSections
    {
        get { return m_pavementSections; }
    }

    public List<StadiumColoredSection> ColoredSections
    {
        get { return m_coloredSections; }
    }

    private List<StadiumColoredSection> m_coloredSections = new List<StadiumColoredSection>();

    private List<StadiumBillboardSection> m_billboardSections = new List<StadiumBillboardSection>();

    private List<StadiumPavement> m_pavementSections = new List<StadiumPavement>();

    /// <summary>
    /// Tracks every instance made by Build, so the next Build can destroy them.
    /// </summary>
    private List<GameObject> m_builtSections = new List<GameObject>();

    /// <summary>
    /// Destroy takes effect at the end of the frame, so old instances briefly coexist with new ones
    /// while the lists are cleared at once. A prefab carrying several of these components is added
    /// to each matching list.
    /// </summary>
    public void Build()
    {
        foreach (GameObject go in m_builtSections)
        {
            Destroy(go);
        }

        m_builtSections.Clear();
        m_seatSections.Clear();
        m_billboardSections.Clear();
        m_pavementSections.Clear();
        m_coloredSections.Clear();
        //go through all the sections and put them at their transform...
        foreach (PrefabTransformMapping mapping in m_sectionPrefabs)
        {
            GameObject seatSection = Instantiate(mapping.m_prefab) as GameObject;
            m_builtSections.Add(seatSection);

            // The local transform is reset so the section sits exactly on its mapped transform.
            seatSection.transform.parent = mapping.m_transform;
            seatSection.transform.localPosition = Vector3.zero;
            seatSection.transform.localRotation = Quaternion.identity;
            seatSection.transform.localScale = Vector3.one;

            StadiumSection seat = seatSection.GetComponent<StadiumSection>();
            if (seat != null)
            {
                m_seatSections.Add(seat);
            }

            StadiumBillboardSection billboard = seatSection.GetComponent<StadiumBillboardSection>();
            if (billboard != null)
            {
                m_billboardSections.Add(billboard);
            }

            StadiumPavement pavement = seatSection.GetComponent<StadiumPavement>();
            if (pavement != null)
            {
                m_pavementSections.Add(pavement);
            }

            StadiumColoredSection colored = seatSection.GetComponent<StadiumColoredSection>();
            if (colored != null)
            {
                m_coloredSections.Add(colored);
            }
        }
    }
    
    /// <summary>
    /// Affects only seat sections from the latest Build; sections built later keep their default
    /// side.
    /// </summary>
    public void SetSide(StadiumSection.ESide side)
    {
        foreach (StadiumSection sec in m_seatSections)
        {
            sec.Side = side;
        }
    }
}
