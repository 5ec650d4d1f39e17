/*
 * Value key for PvP objects, with equality over SerialId, Type and Id.
 */
namespace Pvp
{
    // The identity of an object on a PvP map.
    public struct PvpObjectDataIndex
    {
        public int SerialId;
        public EPvpObjectType Type;
        public string Id;
        public int TypeId;

        /// <summary>
        /// Default has an empty Id rather than null, though equality treats null and empty the
        /// same.
        /// </summary>
        public static readonly PvpObjectDataIndex Default = new PvpObjectDataIndex { Id = string.Empty };

        public PvpObjectDataIndex(PvpObjectDataIndex inOther)
        {
            SerialId = inOther.SerialId;
            Type = inOther.Type;
            Id = inOther.Id;
            TypeId = inOther.TypeId;
        }

        public static bool operator ==(PvpObjectDataIndex a, PvpObjectDataIndex b)
        {
            // TypeId is not compared, so two indexes that differ only in TypeId are equal; a null
            // Id matches an empty one.
            return a.SerialId == b.SerialId && a.Type == b.Type && (a.Id ?? string.Empty) == (b.Id ?? string.Empty);
        }

        public static bool operator !=(PvpObjectDataIndex a, PvpObjectDataIndex b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            return obj is PvpObjectDataIndex && this == (PvpObjectDataIndex)obj;
        }

        public override int GetHashCode()
        {
            // The hash uses the same three fields as equality, with a null Id hashed as empty, so
            // equal values hash alike.
            return SerialId ^ ((int)Type << 16) ^ (Id ?? string.Empty).GetHashCode();
        }

        public override string ToString()
        {
            return string.Format("({0},{1},{2})", SerialId, Type, Id);
        }
    }
}
