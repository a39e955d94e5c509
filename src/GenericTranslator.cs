using System.Windows.Forms;

using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.TSUtils;
using NationalInstruments.TestStand.SeqEdit.Support;


namespace SeqEdit
{
	/// <summary>
	/// Provides a default implementation of the ITranslator interface to use a supplied resource string category.
	/// </summary>
	class GenericTranslator : ITranslator
	{
		#region Member Variables

		private string mResourceCategory;

		#endregion Member Variables

		#region Constructors/Destructors/Initialization

		/// <summary>
		/// Initializes a new class instance.
		/// </summary>
		/// <param name="category">Specifies the category of resources to use
		/// when calling Translate(string).</param>
		public GenericTranslator(string category)
		{
			mResourceCategory = category;
		}

		#endregion Constructors/Destructors/Initialization

		#region Private Members

		private Engine Engine
		{
			get { return MainForm.GetTSEngine(); }
		}

		#endregion Private Members

		#region ITranslator Implementation

		public string Translate (string text, string category)
		{
			object found;

			// A null category or text is returned as given without a resource lookup.
			if ((category == null) || (text == null))
				return text;

			// The text itself is the default, so a missing resource yields the untranslated text.
			return Engine.GetResourceString(category, text, text, out found);
		}

		public string Translate(string text)
		{
			return Translate(text, mResourceCategory);
		}

		public string ResourceStringCategory
		{
			get { return mResourceCategory; }
		}

		#endregion
	}

	/// <summary>
	/// Provides an ITranslator implementation for translation resource strings for 
	/// step settings tabs.  These resource strings all have
	/// mnemonics embedded so we need to remove them.
	/// </summary>
	class StepSettingsCtrlTranslator : ITranslator
	{
		private ITranslator mBaseTranslator;

		public StepSettingsCtrlTranslator()
		{
			mBaseTranslator = new GenericTranslator("STEP_SETTINGS");
		}

		public string ResourceStringCategory
		{
			get
			{
				return mBaseTranslator.ResourceStringCategory;
			}
		}

		public string Translate(string text, string resourceStringCategory)
		{
			// Mnemonics are removed after translation because the translated resource strings
			// carry them.
			return NationalInstruments.TestStand.TSUtils.MiscUtil.RemoveMnemonics(
				mBaseTranslator.Translate(text, resourceStringCategory));
		}

		string ITranslator.Translate(string text)
		{
			return NationalInstruments.TestStand.TSUtils.MiscUtil.RemoveMnemonics(
				mBaseTranslator.Translate(text));
		}
	}
}
