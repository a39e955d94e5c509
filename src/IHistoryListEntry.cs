/*
 * Declares a history list entry with a display name, an image name, an equivalence test and
 * resolution across documents.
 */
namespace SeqEdit
{
	public interface IHistoryListEntry
	{
		bool IsInterDocumentEntry();

		DocumentBase GetDocumentForInterDocumentEntry(out bool hadToOpenFile);

		IHistoryListEntry GetLocalEntryForInterDocumentEntry();

		bool IsEquivalentEntry(IHistoryListEntry entryToCompareWith);

		string Name {get;}

		string ImageName {get;}

	}
}
