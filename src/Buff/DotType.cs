/*
 * Separates per-second damage from per-second damage rate; values 0 and 1.
 */
namespace Buff {
	public enum DotType {
		DamagePerSecond,
		DamageRatePerSecond
	}
}
