/*
 * Button sets a confirmation can offer.
 */
namespace ZALDELIA
{
	public enum ConfirmType { Ok, OkCancel, YesNo, YesNoCancel }
}
