using System.IO;


namespace DRAVATRO.Serialization
{
	public interface IDravatroSerializable
	{
		/// <summary>
		/// Returns an IDravatroSerializable rather than void, so an implementation may hand back
		/// itself or another instance.
		/// </summary>
		IDravatroSerializable ReadBinary(BinaryReader aInput);
		void WriteBinary(BinaryWriter aOutput);
	}
}
