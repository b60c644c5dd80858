using System.Collections.Generic;
using Ixberex;

namespace SydaTia.Game
{
    /// <summary>
    /// Chapters passed, one grade per game mode (classic is mode 0).
    /// </summary>
    public class LevelData
    {
        public List<int> grades = new List<int>();

        public int GetCurGrade(int mode = 0)
        {
            return mode < grades.Count ? grades[mode] : 0;
        }

        public void AddChapterGrade(int mode = 0)
        {
            while (grades.Count <= mode)
            {
                grades.Add(0);
            }
            grades[mode]++;
            DataClassHandler<GameData>.data.SetDataDirty();
        }
    }
}
