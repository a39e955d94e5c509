/*
 * Declares two named integer option constants for property object cloning.
 */
namespace SeqEdit
{
	internal struct HiddenPropertyObjectOptions
	{
		public const int PropOption_PrivateClone = 32768;
		public const int PropOption_CloneWithWeakRefs = -2147483648;
	}
}
