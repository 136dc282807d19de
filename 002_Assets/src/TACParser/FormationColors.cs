using UnityEngine;

/// <summary>
/// The colour a formation position is shown in: keeper, defence, midfield, attack.
/// </summary>
public static class FormationColors
{
	public static Color GetColor(EFormationPosition position)
	{
		// The order matters. Any position that is not keeper, defending, attacking or NONE gets
		// the midfield green.
		if (position == EFormationPosition.GK)
		{
			return new Color(1f, 0.75f, 0f);
		}
		if (FormationPositionHelper.IsPositionDefending(position, true))
		{
			return new Color(0.2f, 0.5f, 1f);
		}
		if (FormationPositionHelper.IsPositionAttacking(position))
		{
			return new Color(1f, 0.25f, 0.25f);
		}
		if (position == EFormationPosition.Benched)
		{
			return Color.grey;
		}
		return new Color(0.25f, 0.8f, 0.25f);
	}
}
