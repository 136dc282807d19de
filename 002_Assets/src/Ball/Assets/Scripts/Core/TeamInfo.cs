/*
 * Holds a team's settings and its players, built from a server Hashtable, from a field dictionary
 * plus a player array, or from just a name and players. The lookup methods scan the player array
 * in order and return the first match. Create copies a base team by turning it into a dictionary
 * and building a new instance from that.
 */
using System.Collections;
using System.Collections.Generic;
using Velverix.Utilities;

public class TeamInfo
{
	public string name = string.Empty;
	public int id;
	public string logoName = string.Empty;
	public bool isLockable = true;
	public string spriteKit = string.Empty;
	public bool additionalSupportRuns = true;
	
	public int defenders = 2;
	public float slideTackleChance = 0.05f;
	
	public int defence;
	public int offence;
	public int teamwork;
	public int overall;
	
	public int defaultFormationId;
	public EFormationType defaultFormation = EFormationType.T442;
	
	private PlayerInfo[] players;
	
	public TeamInfo( Hashtable data )
	{
		// Fields are filled from the table by ServerData.FillData; the player list is read on its
		// own because it needs PlayerInfo objects.
		ServerData.FillData( this, data );
		if( data.ContainsKey( "players" ) )
		{
			ArrayList playerList = (ArrayList)data[ "players" ];
			players = new PlayerInfo[playerList.Count];
			for( int i = 0; i < playerList.Count; ++i )
			{
				players[i] = new PlayerInfo( (Hashtable)playerList[ i ] );
			}
		}
		else
		{
			// Without a "players" entry the players array stays unset.
			DebugEx.Error( "Missing players for team: " + id, true );
		}
	}

	public TeamInfo( Dictionary<string, object> data, PlayerInfo[] players )
	{
		DataFiller.Fill( this, data );
		this.players = players;
	}
	
	public TeamInfo( string name, PlayerInfo[] players )
	{
		this.name = name;
		this.players = players;
	}
	
	public PlayerInfo[] Players
	{
		get { return players; }
	}

	public string SpriteKitKey
	{
		get { return spriteKit; }
	}

	public bool ContainsPlayer( PlayerInfo info )
	{
		foreach( PlayerInfo pInfo in players )
		{
			if( pInfo == info )
			{
				return true;
			}
		}
		return false;
	}

	public bool ContainsPlayer( int playerID )
	{
		foreach( PlayerInfo pInfo in players )
		{
			if( pInfo.id == playerID )
			{
				return true;
			}
		}
		return false;
	}

	public PlayerInfo GetPlayerInfo( int playerID )
	{
		foreach( PlayerInfo pInfo in players )
		{
			if( pInfo.id == playerID )
			{
				return pInfo;
			}
		}
		return null;
	}

	/// <summary>
	/// Returns null when the base team cannot be turned into a dictionary. The new team is given
	/// the base team's array reference, so both teams share one players array; only the name and id
	/// differ.
	/// </summary>
	public static TeamInfo Create(int newID, string teamName, TeamInfo teamBase)
	{
		Dictionary< string, object > data = new Dictionary<string, object>();
		TeamInfo newInfo = null;
		if (DataFiller.ToDictionary(teamBase, out data, false))
		{
			newInfo = new TeamInfo(data,teamBase.players);
			newInfo.name = teamName;
			newInfo.id = newID;
		}
		return newInfo;
	}
}
