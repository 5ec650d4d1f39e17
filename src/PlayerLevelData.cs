/*
 * Snapshot of a player's level, energy and caps, taken so old and new values can be shown side by
 * side.
 */
using Player;

public class PlayerLevelData
{
	public PlayerLevelData(PlayerInfo inPlayer)
	{
		this.Level = inPlayer.Level;
		this.Energy = inPlayer.Energy;
		this.MaxEnergy = inPlayer.PlayerTableData.MaxEnergy;
		this.MaxRoleLevel = inPlayer.PlayerTableData.HeroMaxLevel;
	}

	public int Level;

	public int Energy;

	public int MaxEnergy;

	public int MaxRoleLevel;
}
