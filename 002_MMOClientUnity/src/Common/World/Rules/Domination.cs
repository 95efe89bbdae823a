namespace MMO.Common.World.Rules
{
    /// <summary>
    /// Rules property names of the domination mode: the two team scores and the score that wins
    /// (all int).
    /// </summary>
    public static class Domination
    {
        public const string ScoreTeam1 = "score_team1";
        public const string ScoreTeam2 = "score_team2";
        public const string MaxScore = "max_score";
    }
}
