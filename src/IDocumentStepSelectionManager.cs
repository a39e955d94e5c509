/*
 * Defines how a document exposes its currently selected steps and raises selection-change
 * notifications, which callers can suspend and later resume, optionally raising the held-back
 * event.
 */
using System;
using System.Windows.Forms;

using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.Interop.UI;
using NationalInstruments.TestStand.SeqEdit.Support;

namespace SeqEdit
{
	public interface IDocumentStepSelectionManager
	{
		StepCollection SelectedSteps {get;}

		event EventHandler SelectionChanged;

		void OnClose();

		void SuspendSelectionChangedEvents();

		void ResumeSelectionChangedEvents(bool raisePendingSelectionChangedEvent);
	}
}
