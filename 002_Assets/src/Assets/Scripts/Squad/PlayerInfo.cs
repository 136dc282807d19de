/*
 * Holds a player's fixed profile and attributes, filled from a server Hashtable by
 * ServerData.FillData. The constructor then parses the comma-separated formationData into possible
 * positions, taking the first entry as the best one, and throws if more than six are listed. The
 * helpers build display names and a total of the skill attributes.
 */
using UnityEngine;
using System.Collections;

public class PlayerInfo
{
	#region STORED DATA
	public int id;
	public string firstName = string.Empty;
	public string lastName = string.Empty;
	public byte speed;
	public byte strength;
	public byte stamina;
	public byte tackling;
	public byte technique;
	public byte passing;
	public byte shooting;
	public byte heading;
	public byte mentality;
	public byte flair;
	public byte age;
	public int value;
	
	public int number;
	public string formationData = string.Empty;
	public string nationality = string.Empty;
	public int arrow;
	public bool isLockable = true;
	
	private EFormationPosition bestPosition;
	private EFormationPosition[] possiblePositions;
	#endregion
	
	// CONSTRUCTOR
	public PlayerInfo(Hashtable data)
	{
		ServerData.FillData(this, data);
		
		// Create data of possible positions and store best position
		
		string[] positionArray = formationData.Split(',');
				
		if (positionArray == null || positionArray.Length == 0) {
			throw new UnityException ("Can not create player: " + GetFullName() + " without proper position data!");
		}
		
		if (positionArray.Length > 6) {
			throw new UnityException ("Can not create player: " + GetFullName() + " maximum possible positions is 6!");
		}
		
		possiblePositions = new EFormationPosition[positionArray.Length];
		for (int i = 0; i < positionArray.Length; i++) {
			try {
				// Each entry must match an EFormationPosition name exactly; an empty or unknown
				// entry throws here.
				EFormationPosition position = (EFormationPosition)System.Enum.Parse(typeof(EFormationPosition), positionArray[i]);
				possiblePositions[i] = position;
				if (i == 0) {
					bestPosition = position;
				}
			}
			catch (System.Exception) {
				Debug.LogError(string.Format("Failed to convert '{0}' to EFormationPosition!", positionArray[i]));
				// Parsing stops at the first bad entry, leaving later slots, and bestPosition if
				// the first entry fails, at the enum default.
				break;
			}
		}
		
		// Range with int bounds excludes the maximum, so this yields 0 to 4.
		arrow = Random.Range(0, 5);
	}

	#region GETTERS & SETTERS
	public EFormationPosition BestPosition
	{
		get { return bestPosition; }
	}
	
	public EFormationPosition[] PossiblePositions
	{
		get { return possiblePositions; }
	}

	public PlayerDynamicInfo DynamicInfo {
		get;
		set;
	}
	#endregion
	
	public string GetFullName(bool shortenFirstname = true) {
		if (firstName.Length == 0 && lastName.Length == 0) {
			return "NO NAME";
		}
		
		if (firstName.Length == 0) {
			return lastName;
		}
		
		if (lastName.Length == 0) {
			return firstName;
		}
		
		// Abbreviates to an initial with a dot and no space, so John Smith becomes "J.Smith".
		return string.Format("{0}.{1}", shortenFirstname ? firstName[0].ToString() : firstName, lastName);
	}
	
	public string GetOneName() {
		if (lastName.Length == 0) {
			return this.firstName;
		}
		return this.lastName;
	}

	public int GetSkillSum()
	{
		// Sums ten attributes, each 0 to 255; age and value are not included.
		return (int)speed + (int)strength + (int)stamina + (int)tackling + (int)technique + (int)passing + (int)shooting
			+ (int)heading + (int)mentality + (int)flair;
	}

	public override string ToString()
	{
		return string.Format ("{0} - {1}", GetOneName(), BestPosition.ToString());
	}
}
