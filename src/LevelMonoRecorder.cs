/// <summary>
/// Q：这里主要记录一些初始化信息，在LevelConfig使用了Monoscript，可以直接Get对应组件，存储到该Mono组件成员，读取时候就可以知道的
/// </summary>
using UnityEngine;

namespace SydaTia.Game
{
    /// <summary>
    /// Holds a level's serialized ball and hole start points and a flight flag for later reading.
    /// </summary>
    public class LevelMonoRecorder : MonoBehaviour
    {
        [SerializeField]
        private Vector3 m_BallPos;

        [SerializeField]
        private Vector3 m_HolePos;

        [SerializeField]
        private bool m_CanFly;

        public Vector3 ballInitPos { get { return m_BallPos; } }

        public Vector3 holeInitPos { get { return m_HolePos; } }

        public bool canBallFly { get { return m_CanFly; } }

        public void UpdatePos(Vector3 ballPos, Vector3 holePos)
        {
            m_BallPos = ballPos;
            m_HolePos = holePos;
        }

        /// <summary>
        /// Looks up the objects named "Role" and "Ground" and puts them back at the stored points;
        /// both must exist in the scene.
        /// </summary>
        public void ResetAllPosInfo()
        {
            GameObject role = GameObject.Find("Role");
            GameObject groud = GameObject.Find("Ground");
            role.transform.position = m_BallPos;
            groud.transform.position = m_HolePos;
        }
    }
}
