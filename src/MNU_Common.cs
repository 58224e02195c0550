/*
 * Base for menu scripts; it plays sound effects from a clip list through one AudioSource, reading
 * the saved sfx volume before every play. PlaySfx layers clips with PlayOneShot. PlayOnlySfx
 * replaces the source's clip and restarts it, and that playback is what IsPlayingSfx reports.
 */
using UnityEngine; 

public class MNU_Common : MonoBehaviour 
{
    /// <summary>
    /// Derived menus that override this should call it so the clip references are released.
    /// </summary>
    public virtual void OnDestroy()
    {
        Debug.Log("parnt onDestroy");
        if (m_audioArray != null)
        {
            for (int i = 0; i < m_audioArray.Length; ++i)
            {
                m_audioArray[i] = null;
            }
            m_audioArray = null;
        }
    }
    public  AudioClip[] m_audioArray;
    public AudioSource m_audioSrc;

    public void PlaySfx(int nSfxIdx)
    {
        if (m_audioSrc != null && nSfxIdx >= 0 && nSfxIdx < m_audioArray.Length)
        {
            m_audioSrc.volume = GameSingleton.Instance.saveData.m_OptionsInfo.fSfxVolume;
            m_audioSrc.PlayOneShot(m_audioArray[nSfxIdx]);
        }
    }
    public void PlayOnlySfx(int nSfxIdx)
    {
        if (m_audioSrc != null && nSfxIdx >= 0 && nSfxIdx < m_audioArray.Length)
        {
            m_audioSrc.volume = GameSingleton.Instance.saveData.m_OptionsInfo.fSfxVolume;
            m_audioSrc.clip = m_audioArray[nSfxIdx];
            m_audioSrc.Play();
        }
    }
    public bool IsPlayingSfx()
    {
        if (m_audioSrc != null)
        {
            return m_audioSrc.isPlaying;
        }
        return false;
    }
}
