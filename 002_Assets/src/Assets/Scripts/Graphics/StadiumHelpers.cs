/*
 * Hides a random share of decoration sprites on wake, or removes the whole object when reduced
 * graphics are selected.
 */
using UnityEngine;

public class StadiumHelpers : MonoBehaviour
{
    public tk2dSprite[] m_sprites;

    public float m_minRange = 0.5f;
    public float m_maxRange = 0.9f;

    private void Awake()
    {
        if (UIGraphicsFXSpinSelect.SelectedType == UIGraphicsFXSpinSelect.EType.Reduced)
        {
            Destroy(gameObject);
            return;
        }
        
        // With 10 sprites and a draw of 0.7, about 7 stay and 3 picks are made. Picks may repeat,
        // so fewer sprites can end up hidden.
        int numDeactivate = m_sprites.Length - Mathf.RoundToInt(UnityEngine.Random.Range(m_minRange, m_maxRange) * m_sprites.Length);
        
        for (int i = 0; i < numDeactivate; ++i)
        {
            m_sprites[UnityEngine.Random.Range(0, m_sprites.Length)].gameObject.SetActive(false);
        }
    }
}
