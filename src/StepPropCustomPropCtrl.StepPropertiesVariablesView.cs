/*
 * A variables view nested in StepPropCustomPropCtrl that shows only the Step property of the edit
 * context, or an empty object when the context has none. On a full refresh it rebuilds, then
 * restores saved expansion, selection and scroll position. It saves that state only when the
 * previous context held a Step, so viewing a non-step item does not overwrite it. It also converts
 * goto locations into index paths relative to the step and refuses edits when the edit manager is
 * read-only. StepPropertiesViewData tags its rows with the step application site and a dedicated
 * location-details type.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.Interop.UI;
using NationalInstruments.TestStand.SeqEdit.Support;
using NationalInstruments.TestStand.TSDotNetUIControls;
using DragonNet.Common;
using NationalInstruments.TestStand.TSUtils;
using DragonNet.WndPropertyPanel;

namespace SeqEdit
{
	internal partial class StepPropCustomPropCtrl
	{
		private class StepPropertiesVariablesView : SeqEditVariablesView
		{
			#region fields & constructors
			
			VariablesViewNet.ExpandedState mSavedExpansion;
			VariablesViewNet.SelectionStates mSavedSelection;
			Point mSavedScrollState;
			/// <summary>
			/// Whether the edit context seen at the last full refresh had a Step sub-property. This
			/// decides whether the current view state is worth saving.
			/// </summary>
			bool mPreviousSelectionHadStep;
			
			#endregion

            protected override SequenceContext GetSequenceContextCore()
            {
                return EditManager.EditContext;
            }
            
            public StepPropertiesVariablesView(VariablesViewColumn[] columns, ITSApplication app, PropertyObject root)
			: base(columns, app, root, (ITSFileHolder)null)
		{
			this.SortRoot = true;
			
			// Captured at construction so the first restore in RefreshViews has values to apply.
			mSavedScrollState = WndPropertyPanel.ScrollPosition;
			mSavedSelection = GetSelectionState();
			mSavedExpansion = GetExpandedState();
			mPreviousSelectionHadStep = false;
		}

           #region methods
            internal IEditManager EditManager
            {
                get
                {
                    // Reached through SelectedSteps, so SelectedSteps must be assigned before any
                    // refresh or rebuild.
                    return (SelectedSteps as StepCollection).EditManager;
                }
            }
            public override void RefreshViews(bool valueChangeOnly)
			{
				try
				{
					// A value-only change just repaints the existing rows; anything else triggers
					// the full save, rebuild and restore below.
					if (valueChangeOnly)
						InvalidateView();
					else
					{
						AutoUpdate update = new AutoUpdate(WndPropertyPanel);
						using (update)
						{
							// Save off the state here.
							// Only save off state on selection change if we came from a step optoin -> don't save off
							// the state of step option when we came from an action or end point.
							bool previousSelectionHadStep = false;
							PropertyObject myContext = null;
							if ((EditManager.EditContext as SequenceContext) != null)
							{
								myContext = EditManager.EditContext as PropertyObject;
								// Scans every top-level sub-property name of the context for one
								// called Step.
								for(int i = 0; i < myContext.GetNumSubProperties(""); i++)
								{
									if (myContext.GetNthSubPropertyName("", i, 1024) == "Step")
										previousSelectionHadStep = true;
								}
							}

							// Saves state only when the previous context was a step, so the
							// restore below brings back the last step view.
							if (mPreviousSelectionHadStep)
							{
								mSavedScrollState = WndPropertyPanel.ScrollPosition;
								mSavedSelection = GetSelectionState();
								mSavedExpansion = GetExpandedState();
							}

							if (previousSelectionHadStep)
								mPreviousSelectionHadStep = true;
							else
								mPreviousSelectionHadStep = false;

							
							// The rebuild replaces the rows, so the saved expansion, selection and
							// scroll are reapplied afterward in this order.
							Rebuild();
							RestoreExpandedState(mSavedExpansion);
							RestoreSelectionState(mSavedSelection);
							WndPropertyPanel.ScrollPosition = mSavedScrollState;
						}
					}
				}
				catch (Exception e)
				{
					// A failed repaint falls back to a full rebuild; a failed rebuild is reported
					// through the panel's exception handler.
					if (valueChangeOnly)
						RefreshViews(false);
					else
						WndPropertyPanel.HandleException("StepPropertiesVariablesView.RefreshViews", e);
				}
			}

			public override void Rebuild()
			{
				this.FileHolder = EditManager.FileHolder;
				// Only show the "Root" level for the custom properties custom panel.  The "SomeStep" property should not be here.
				bool stepPresent = false;
				PropertyObject myContext = null;
				if ((EditManager.EditContext as SequenceContext) != null)
				{
					myContext = EditManager.EditContext as PropertyObject;
					for(int i = 0; i < myContext.GetNumSubProperties(""); i++)
					{
						if (myContext.GetNthSubPropertyName("", i, 1024) == "Step")
							stepPresent = true;
					}
				}

				// The view's root becomes the context's Step object, so the step itself is not
				// shown as a row.
				if (stepPresent)
					SetRoot(myContext.GetPropertyObject("Step", 1024));
				else
				{
					// With no step present, an empty object root makes the view show nothing.
					PropertyObject nullStep = Engine.NewPropertyObject(PropertyValueTypes.PropValType_Object, false, "", 0);
					SetRoot(nullStep);
				}
				// Runs after SetRoot so that the base class builds rows from the chosen root.
				base.Rebuild();
			}
			
			public override VariablesViewData CreateData(VariablesViewData parentData, PropertyObject thisPropertyObject)
			{
				return new StepPropertiesViewData(parentData, thisPropertyObject, this);
			}

			public override List<int> BuildIndicesForGotoLocation(PropertyObjectFile file, Location location, out bool properyIsHidden)
			{
                PropertyObject thisPropertyObject = (FileHolder.FileObject as PropertyObject).GetPropertyObject(location.BaseAttributesPath,
				    0);
				
				List<int> returnValue = new List<int>();
				properyIsHidden = false;
				// Handle multiple selections.
				if ((NumberSelectedSteps) > 1 && (location.StepId != ""))
				{
					PropertyObject stepObj = thisPropertyObject;
					while (!(stepObj is Step))
						stepObj = stepObj.Parent;
					string stepOfInterest = thisPropertyObject.GetLocation(stepObj);
					thisPropertyObject = Root.PropertyObject.GetPropertyObject(stepOfInterest, 1024);
				}
				// Climbs from the target toward its Step, inserting each index at the front so the
				// list runs from outermost to innermost.
				while (thisPropertyObject.Parent != null && !(thisPropertyObject is Step))
				{
					if (MiscUtil.IsArrayElement(thisPropertyObject))
					{
						string s = (thisPropertyObject as PropertyObject).GetLocation((thisPropertyObject as PropertyObject).Parent);
						returnValue.Insert(0, thisPropertyObject.Parent.GetArrayOffset("", 0, s));
					}
					else
					{
						int subIndex = thisPropertyObject.Parent.GetSubPropertyIndex("", 0, thisPropertyObject.Name);
						if (!ShowHiddenProperties())
						{
							// Hidden levels wipe the indices gathered so far and clear the
							// selection range. The climb continues, so the result points at the
							// nearest visible ancestor.
							if (IsPropertyHidden(thisPropertyObject) ||
								IsPropertyHidden(thisPropertyObject.Parent))
							{
								returnValue.Clear();
								thisPropertyObject = thisPropertyObject.Parent;
								properyIsHidden = true;
								location.SelStart = 0;
								location.SelLength = 0;
								continue;
							}
						}
						returnValue.Insert(0, subIndex);
					}
					thisPropertyObject = thisPropertyObject.Parent;
				}
				return returnValue;
			}

			protected override void SeqEditVariablesView_CanEditFile(EditingFileEventArgs e)
			{
				base.SeqEditVariablesView_CanEditFile(e);
				// The base class decides first, and a read-only edit manager then overrides that
				// to deny the edit.
				if(EditManager.ReadOnly)
					e.AllowEdit = false;
			}
			#endregion
		}

		private class StepPropertiesViewData : VariablesViewData
		{
			public StepPropertiesViewData(VariablesViewData parentData, PropertyObject thisPropertyObject, 
				VariablesViewNet variablesViewControl) : base(parentData, thisPropertyObject, variablesViewControl)
			{
			}

			public override object LocationDetails
			{
				get
				{
					// A new, memberless details object is returned on each read.
					return new StepCustomPropertiesLocationDetails();
				}
			}

			public override ApplicationSites ApplicationSite
			{
				get
				{
					return ApplicationSites.AppSite_Step;
				}
			}
		}
	}
}
