/// <summary>
/// The kinds of competition and of qualification, as numbered in the CompetitionData and
/// CompetitionPromotionMapping tables.
/// </summary>
public static class CompetitionDefines
{
    public enum ECompetitionType
    {
        None = 0,
        League = 1,
        Cup = 2,
        Preseason = 3,
        Playoff = 4,
        LeagueContinuation = 5
    }

    /// <summary>
    /// Club competitions (a country's leagues are National club competitions) or between nations.
    /// </summary>
    public enum ECompetitionLevel
    {
        Club = 1,
        /// <summary>
        /// National has the same value as Club (1), so a stored 1 reads as either.
        /// </summary>
        National = Club,
        International = 2,
        First = 3
    }

    public enum ECompetitionLocale
    {
        Nation = 1,
        NationalRegion = 2,
        Continent = 3,
        World = 4
    }

    /// <summary>
    /// How the teams of a mapping qualify. League places count from the top (1, 2, ...) or, negative, from the
    /// bottom (-1 is the last place); a league's Promotion mapping is its top place.
    /// </summary>
    public enum EPromotionQualificationType
    {
        /// <summary>
        /// Values below 0 count from the bottom. Competition treats any value from 1 to 99 as a
        /// top-N count, not only the named ones.
        /// </summary>
        LeagueLast = -1,
        None = 0,
        LeagueTopOne = 1,
        Promotion = LeagueTopOne,
        LeagueTopTwo = 2,
        LeagueTopThree = 3,
        LeagueTopFour = 4,
        /// <summary>
        /// Values from 100 up are not league places.
        /// </summary>
        Knockout = 100,
        PreviousSeason = 101,
        ChampionsLeague = 102,
        EuropaLeague = 103,
        CupWinners = 104,
        QualTournament = 105
    }

    public enum EQualificationType
    {
        AllWinningTeams
    }
}
