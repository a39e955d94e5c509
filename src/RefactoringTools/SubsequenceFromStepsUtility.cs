using System;

using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.TSUtils;

namespace SeqEdit.RefactoringTools
{
	/// <summary>
	/// Helpers for turning selected steps into a new subsequence: unique sequence and variable
	/// names, save path checks and saving.
	/// </summary>
	internal static class SubsequenceFromStepsUtility
	{
		//********
		//* Constants
		//********
		#region Constants
		const string SEQUENCE_EXTENSION = ".seq";
		#endregion

		/// <summary>
		/// Returns true when the name can be used for the new sequence in the target file. In an
		/// unsaved file this may also delete a clashing sequence.
		/// </summary>
		internal static bool IsSequenceNameValid(SubsequenceFromStepsPreview subsequenceFromStepsPreview, string name)
		{
			bool result = true;
			bool nameOfSequenceAlreadyExists = subsequenceFromStepsPreview.SequenceFileToInsertSequence.SequenceNameExists(name);
			// An empty path means the target file has never been saved.
			if (String.IsNullOrEmpty(subsequenceFromStepsPreview.SequenceFileToInsertSequence.AsPropertyObjectFile().Path))
			{
				//If the new sequence is in a new and unsaved sequencefile we want to delete the temporary sequence
				//so the new name is unique and valid
				if (nameOfSequenceAlreadyExists && !name.Equals(subsequenceFromStepsPreview.NewSequence.Name, StringComparison.OrdinalIgnoreCase))
				{
					int sequenceIndex = subsequenceFromStepsPreview.SequenceFileToInsertSequence.GetSequenceIndex(name);
					subsequenceFromStepsPreview.SequenceFileToInsertSequence.DeleteSequence(sequenceIndex);
					// The deleted sequence comes before the insert point, so the insert index
					// moves back by one to keep pointing at the same slot.
					subsequenceFromStepsPreview.mSequenceIndexToInsert--;
					subsequenceFromStepsPreview.mNumSequencesChanged = true;
				}
				return result;
			}
			//If the new sequence is in an existing and saved sequencefile we want to check if the name already exists.
			//If it exists we will allow it because if the user selects 'YES' in the 
			//dialog box we will delete the old sequence before inserting the new sequence.
			else
			{
				if (nameOfSequenceAlreadyExists)
				{
					var existingSequenceName = subsequenceFromStepsPreview.SequenceFileToInsertSequence.GetSequenceIndex(name);
					// A name is only rejected when it belongs to a sequence other than the one at
					// the insert position.
					if (existingSequenceName != subsequenceFromStepsPreview.mSequenceIndexToInsert)
					{
						result = false;
					}
				}		
			}
			return result;
		}

		/// <summary>
		/// Returns the caller's name if it is non-empty and free. Otherwise it returns the default
		/// resource name, or that name formatted with a counter from 2 upward until no sequence has
		/// it.
		/// </summary>
		internal static string UniqueSequenceName(SequenceFile file, Engine engine, string uniqueSequenceName = "")
		{
			object resourceValue;

			string newName = engine.GetResourceString(SubsequenceFromStepsConstants.COMMAND_SECTION, SubsequenceFromStepsConstants.DEFAULT_SEQUENCE_NAME, "", out resourceValue);

			// A requested name that is empty or already taken falls through to the default name.
			if (!String.IsNullOrEmpty(uniqueSequenceName) && !file.SequenceNameExists(uniqueSequenceName))
			{
				return uniqueSequenceName;
			}

			if (file.SequenceNameExists(newName))
			{
				uniqueSequenceName = engine.GetResourceString(SubsequenceFromStepsConstants.COMMAND_SECTION, SubsequenceFromStepsConstants.ITEM_INSERT_NAME_FORMAT, "", out resourceValue);
				// The format resource takes the base name as %1 and the counter as %2.
				uniqueSequenceName = uniqueSequenceName.Replace("%1", newName);
				var index = uniqueSequenceName.IndexOf("%2");
				int counter = 2;

				while (true)
				{
					// Everything from the %2 position onward is replaced by the counter, so the
					// format must end with %2. With a format of "%1 %2" and base "X", this gives
					// "X 2", then "X 3".
					uniqueSequenceName = uniqueSequenceName.Replace(uniqueSequenceName.Substring(index), counter.ToString());
					if (!file.SequenceNameExists(uniqueSequenceName))
					{
						break;
					}
					counter++;
				}

				return uniqueSequenceName;
			}

			return newName;
		}

		internal static string UniqueFileGlobals(SequenceFile sequenceFile, string name)
		{
			//Local variables
			PropertyObject propertyObject = sequenceFile.FileGlobalsDefaultValues;
			string result = ValidateNewName(propertyObject, name);
			return result;
		}

		/// <summary>
		/// Returns the name unchanged if it is a valid new subproperty. Otherwise it appends "_2",
		/// "_3" and so on until the name is valid. The loop never ends if no suffix ever validates.
		/// </summary>
		private static string ValidateNewName(PropertyObject propertyObject, string name)
		{
			//Local variables
			bool resultIsValid = false;

			propertyObject.ValidateNewSubPropertyName(name, false, out resultIsValid);
			if (!resultIsValid)
			{
				int counter = 2;
				string newName = "";
				while (!resultIsValid)
				{
					newName = name + "_" + MiscUtil.IntToString(counter, false);

					propertyObject.ValidateNewSubPropertyName(newName, false, out resultIsValid);
					if (resultIsValid)
					{
						name = newName;
					}
					counter++;
				};
			}
			return name;
		}

		internal static string UniqueLocalsOrParameters(Sequence sequence, SubsequenceFromSteps.VariableGroup variableGroup, string name)
		{
			//Local variables
			PropertyObject propertyObject = variableGroup == SubsequenceFromSteps.VariableGroup.Locals ? sequence.Locals : sequence.Parameters;
			string result = ValidateNewName(propertyObject, name);
			return result;
		}

		/// <summary>
		/// Accepts only a path on an existing root that has no forbidden characters, can be
		/// resolved and ends in .seq (case-insensitive).
		/// </summary>
		internal static bool IsValidPath(string path)
		{
			// The first three characters are treated as the root, such as "C:\", and are skipped
			// by the character check below.
			if(path.Length < 3)
			{
				return false;
			}

			string pathRoot = System.IO.Path.GetPathRoot(path);
			if (!System.IO.Directory.Exists(pathRoot))
			{
				return false;
			}

			string invalidChars = new string(System.IO.Path.GetInvalidPathChars());
			// Colon, and slash where it is not the separator, are banned after the root. This means
			// the path must use the system's separator and have only one drive colon.
			invalidChars += @":?*" + "\"" + (System.IO.Path.DirectorySeparatorChar == '/' ? "" : "/");
			System.Text.RegularExpressions.Regex containsABadCharacter = new System.Text.RegularExpressions.Regex("[" + System.Text.RegularExpressions.Regex.Escape(invalidChars) + "]");
			if (containsABadCharacter.IsMatch(path.Substring(3, path.Length - 3)))
			{
				return false;
			}

			try
			{
				// This is called only to see whether it throws on a malformed path. The result is
				// not used.
				System.IO.Path.GetFullPath(path);
			}
			catch (Exception)
			{
				return false;
			}

			if (System.IO.Path.GetExtension(path).ToLower(System.Globalization.CultureInfo.InvariantCulture) != SEQUENCE_EXTENSION)
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Saves only to a new, non-empty path and creates the directory if needed. An existing
		/// file is never overwritten.
		/// </summary>
		internal static void SaveSequenceFile(string path, SequenceFile sequenceFile)
		{
			if(!String.IsNullOrEmpty(path)  && !System.IO.File.Exists(path))
			{
				string directory = System.IO.Path.GetDirectoryName(path);
				if (!System.IO.Directory.Exists(directory))
				{
					System.IO.Directory.CreateDirectory(directory);
				}

				sequenceFile.Save(path);
			}
		}
	}
}
