// Stand-in for the game server's player record (one per user_id, kept in memory only).
using System.Collections.Generic;

namespace Gateway
{
    public class Player
    {
        public string UserId;
        public int Chapitre = 1;
        public int Scene = 1;
        public int Phrase = 1;
        public int Energie;
        public int EnergieBonus;
        /// <summary>Influence posted by the game for each chapter; the server answers their sum.</summary>
        public Dictionary<int, int> Influence = new Dictionary<int, int>();
        public Dictionary<string, string> Tokens = new Dictionary<string, string>();
        /// <summary>Unlocked pictures, in unlock order, no duplicates.</summary>
        public List<string> Images = new List<string>();
        public string PushPlatform;
        public string PushToken;
        public string Churn;
        public int Filleuls;

        public Player(string userId, int energie)
        {
            UserId = userId;
            Energie = energie;
        }

        public int InfluenceTotal()
        {
            int sum = 0;
            foreach (int v in Influence.Values) sum += v;
            return sum;
        }
    }
}
