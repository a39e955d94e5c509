using System;
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.SeqEdit.Support;
using NationalInstruments.TestStand.TSUtils;

namespace SeqEdit
{
	/// <summary>
	/// Helps in handling the users file.
	/// </summary>
	sealed class UsersFileHolder : FileHolderBase
	{
		public UsersFileHolder(UserManagerDocument doc)
			: base(SeqEdit.MainForm.GetMainForm(), doc)
		{
			mDoc = doc;
			// Start from the current disk time so opening the file does not count as an outside
			// change.
			this.mDiskFileModTimeWhenPromptedToLoadModified =
				TSPath.GetFileModificationTime(FileObject.Path);
			RecordChangeCount();
		}

		#region FileHolderBase overrides
		public override PropertyObjectFile FileObject
		{
			get
			{
				return mDoc.UsersFile.AsPropertyObjectFile();
			}
		}

		public override bool WriteFile(string pathName, WriteFileFormat writeFormat, out bool userCancelled)
		{
			return NoSaveAsWriteFileImpl(pathName, writeFormat, out userCancelled);
		}

		public override bool CurrentUserHasEditPrivilege
		{
			get
			{
				return MainForm.GetTSEngine().CurrentUserHasPrivilege("EditUsers");
			}
		}

		public override bool CurrentUserHasSavePrivilege
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// The users file has a fixed path, so Save As is never offered.
		/// </summary>
		public override bool CanSaveAs()
		{
			return false;
		}

		public override bool ReloadIfModifiedDiskFile(ReloadOptions reloadOptions)
		{
			bool promptFirst = ( reloadOptions & ReloadOptions.Prompt ) != 0;
			bool yes = false;
			bool reloaded = false;

			//If we've changed it, force the prompt, even if the checkbox wasn't checked
			bool forcePrompt = promptFirst && IsModifiedByUser;

			PropertyObjectFile fileObject = this.FileObject;
			if (fileObject != null
				&& (fileObject.IsDiskFileModified != 0
				|| forcePrompt))
			{
				string path = fileObject.Path;

				DateTime fileModTime = TSPath.GetFileModificationTime(path);
				//If the disk file was changed, or we've made changes ourselves
				if (fileModTime != this.mDiskFileModTimeWhenPromptedToLoadModified
					|| forcePrompt)
				{
					//Prompt them
					string msg;
					if (fileObject.IsModifiedByUser)
						msg = SeqEdit.MainForm.RString("SEQEDIT_DIALOGS", "PROMPT_LOAD_MODIFIED_DISK_FILE_MODIFIED");
					else
						msg = SeqEdit.MainForm.RString("SEQEDIT_DIALOGS", "PROMPT_LOAD_MODIFIED_DISK_FILE");
					msg = msg.Replace("%1", path);
					System.Windows.Forms.DialogResult result =
						SeqEdit.MainForm.MsgBox(
						msg,
						SeqEdit.MainForm.RString("SEQEDIT_DIALOGS", "SEQEDIT_DEF_CAPTION"),
						System.Windows.Forms.MessageBoxButtons.YesNo,
						System.Windows.Forms.MessageBoxIcon.Question,
						System.Windows.Forms.MessageBoxDefaultButton.Button1);

					yes = (result == System.Windows.Forms.DialogResult.Yes);
				}

				if (yes)
				{
					try
					{
						using (new AutoWaitCursor())
						{
							// Reload through the engine's UsersFile so the engine keeps the
							// current copy; the undo history is cleared next because it refers to
							// the discarded in-memory state.
							MainForm.GetTSEngine().UsersFile.ReloadFromDisk();
							mDoc.UndoStack.Clear();

							//Refresh our views etc
							RefreshViews(null, RefreshInfoFlags.ReloadFromDisk);
							UpdateCaption();

							// Cached step type tree nodes are rebuilt after a reload.
							SeqEdit.MainForm.GetMainForm().stepInsertPaneCtrl.ClearCachedStepTypeTreeNodesAndUpdate();
							reloaded = true;
						}
					}
					catch (System.Exception e)
					{
						// A failed reload is shown to the user and the method returns false.
						SeqEdit.MainForm.DisplayException(e);
					}
				}

				// Store the disk time even when the user said No, so the same disk change is not
				// asked about again; only a later write to the file re-prompts.
				this.mDiskFileModTimeWhenPromptedToLoadModified = fileModTime;
			}
			return reloaded;
		}
		#endregion FileHolderBase overrides
		
		//Members
		//Note that we can't use the default file watching implementation because the
		//engine will keep the UsersFile itself updated, so we need to make sure the engine
		//has the right one and it does that itself.
		//So we'll save a member with the modified time of the file when they were last prompted
		//about loading the disk file. If the modified time ever changes from that time, we
		//re-prompt.
		private DateTime mDiskFileModTimeWhenPromptedToLoadModified;

		private UserManagerDocument mDoc;
	}
} // namespace SeqEdit
