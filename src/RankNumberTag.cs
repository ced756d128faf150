/*
 * Displays a rank number and colours its background: ranks 1, 2 and 3 each get their own colour,
 * and any other value, including 0 or a negative, gets m_ColorDefault.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class RankNumberTag : MonoBehaviour
{
    public Text m_LbRank;
    public Image m_ImgRankBG;

    public Color m_ColorRank1;
    public Color m_ColorRank2;
    public Color m_ColorRank3;
    public Color m_ColorDefault;

    public int m_Rank =0;
    private void Start()
    {

    }



    public void UpdateRank(int rank)
    {
        m_Rank = rank;
        m_LbRank.text = string.Empty + m_Rank;
        Color c = m_ColorDefault;
        switch (m_Rank)
        {
            case 1:
                c = m_ColorRank1;
                break;
            case 2:
                c = m_ColorRank2;
                break;
            case 3:
                c = m_ColorRank3;
                break;
            default:
                c = m_ColorDefault;
                break;
        }
        m_ImgRankBG.color = c;
    }

    /// <summary>
    /// Editing m_Rank or a colour in the Inspector re-runs UpdateRank, so the label and background
    /// update in the editor.
    /// </summary>
    private void OnValidate()
    {
        UpdateRank(m_Rank);
    }
}
