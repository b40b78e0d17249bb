/*
 * Keeps the registered PaddingResizers and the last banner state. It pushes that state to all of
 * them when it changes, and to each newcomer as it is added, so resizers created later still match
 * the banner. Duplicates are not checked, so a resizer added twice is resized twice.
 */
using System.Collections.Generic;

public static class PaddingResizerManager
{
    static List<PaddingResizer> m_resizerList = new List<PaddingResizer>();
    static bool m_active = false;

    public static void OnChangeBannerView(bool _active)
    {
        m_active = _active;

        CleanList();
        foreach (var resizer in m_resizerList)
        {
            resizer.Resize(m_active);
        }
    }

    public static void Add(PaddingResizer _paddingResizer)
    {
        if (!_paddingResizer)
        {
            return;
        }

        m_resizerList.Add(_paddingResizer);
        _paddingResizer.Resize(m_active);
        CleanList();
    }

    public static void Remove(PaddingResizer _paddingResizer)
    {
        if (!_paddingResizer)
        {
            return;
        }

        m_resizerList.Remove(_paddingResizer);
        CleanList();
    }

    public static void CleanList()
    {
        // Iterates backwards so RemoveAt does not shift entries not yet visited; the Unity null
        // check also drops destroyed resizers.
        for(int i = m_resizerList.Count-1;i>=0 ; --i)
        {
            if (!m_resizerList[i])
            {
                m_resizerList.RemoveAt(i);
            }
        }
    }

}
