using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class UIAutoArranger : MonoBehaviourEx
{
	public UIWidget m_widget;

	public List<UIWidget> m_contentList = new List<UIWidget>();

	public bool doRearrange;

	private void Update()
	{
		if (doRearrange)
		{
			Rearrange(0, false);
			doRearrange = false;
		}
	}

	public void Rearrange(int frameDelay, bool hideWhileDelay)
	{
		if (m_widget == null)
		{
			m_widget = GetComponent<UIWidget>();
		}
		if (m_contentList.Count == 0)
		{
			UIWidget[] componentsInChildren = GetComponentsInChildren<UIWidget>();
			foreach (UIWidget uIWidget in componentsInChildren)
			{
				if (uIWidget.transform.parent == base.Transform)
				{
					m_contentList.Add(uIWidget);
				}
			}
		}
		m_contentList.Sort((UIWidget w1, UIWidget w2) => w1.transform.localPosition.x.CompareTo(w2.transform.localPosition.x));
		if (frameDelay > 0)
		{
			if (hideWhileDelay)
			{
				foreach (UIWidget content3 in m_contentList)
				{
					content3.gameObject.SetActive(false);
				}
			}
			Delayer.Delay(frameDelay, delegate
			{
				PerformRearrange();
				if (hideWhileDelay)
				{
					foreach (UIWidget content4 in m_contentList)
					{
						content4.gameObject.SetActive(true);
					}
				}
			});
		}
		else
		{
			PerformRearrange();
		}
	}

	private void PerformRearrange()
	{
		int width = m_widget.width;
		int num = 0;
		foreach (UIWidget content in m_contentList)
		{
			num += content.width;
		}
		int num2 = width - num;
		if (num2 < 0)
		{
			Debug.LogWarning("No spacing available!");
		}
		int num3 = Mathf.Max(0, m_contentList.Count - 1) + 2;
		int num4 = num2 / num3;
		Vector2 vector = new Vector2((float)(-width) * 0.5f, 0f);
		for (int i = 0; i < m_contentList.Count; i++)
		{
			UIWidget uIWidget = m_contentList[i];
			float num5 = (float)uIWidget.width * 0.5f;
			vector.x += num5 + (float)num4;
			uIWidget.transform.localPosition = vector;
			vector.x += num5;
		}
	}
}
