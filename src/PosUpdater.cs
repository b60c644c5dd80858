/*
 * Returns the LevelMonoRecorder on the same GameObject, looked up on first use and cached; while
 * none is found, the lookup runs again on each access.
 */
using UnityEngine;

public class PosUpdater : MonoBehaviour
{
    SydaTia.Game.LevelMonoRecorder m_LevelMonoRecorder;
	
    public SydaTia.Game.LevelMonoRecorder levelMonoRecorder
    {
        get
        {
            if (m_LevelMonoRecorder == null)
            {
                m_LevelMonoRecorder = GetComponent<SydaTia.Game.LevelMonoRecorder>();
            }
            return m_LevelMonoRecorder;
        }
    }

}
