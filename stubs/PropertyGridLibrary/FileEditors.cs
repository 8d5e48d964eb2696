// Stand-in for the maker's property-grid library, which can't be had: modal editors that pick a
// file path with the standard open and save dialogs.
namespace Agilent.BasebandStudio.PropertyGridLibrary
{
	using System;
	using System.ComponentModel;
	using System.Drawing.Design;
	using System.Windows.Forms;

	/// <summary>
	/// Picks an existing file with an OpenFileDialog. A subclass configures the dialog in
	/// OpenFileDialogSetup; the editor shows it and returns the chosen path, or the old value
	/// when the dialog is cancelled.
	/// </summary>
	public class FileOpenEditor : UITypeEditor
	{
		private OpenFileDialog _openFileDialog = null;

		/// <summary>
		/// The editor shows a modal dialog.
		/// </summary>
		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			return UITypeEditorEditStyle.Modal;
		}

		/// <summary>
		/// Shows the dialog, starting from the current path, and returns the chosen path.
		/// </summary>
		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			OpenFileDialog dialog = GetOpenFileDialog();
			string current = value as string;
			dialog.FileName = (current != null) ? current : String.Empty;
			OpenFileDialogSetup();
			if (dialog.ShowDialog() == DialogResult.OK)
				return dialog.FileName;
			return value;
		}

		/// <summary>
		/// Configures the dialog before it is shown. The base offers all files.
		/// </summary>
		protected virtual void OpenFileDialogSetup()
		{
			OpenFileDialog dialog = GetOpenFileDialog();
			dialog.Filter = "All files (*.*)|*.*";
			dialog.Title = "Open File";
		}

		/// <summary>
		/// The dialog this editor shows.
		/// </summary>
		protected OpenFileDialog GetOpenFileDialog()
		{
			if (_openFileDialog == null)
				_openFileDialog = new OpenFileDialog();
			return _openFileDialog;
		}
	}

	/// <summary>
	/// Picks a file to write with a SaveFileDialog. A subclass configures the dialog in
	/// SaveFileDialogSetup; the editor shows it and returns the chosen path, or the old value
	/// when the dialog is cancelled.
	/// </summary>
	public class FileSaveEditor : UITypeEditor
	{
		private SaveFileDialog _saveFileDialog = null;

		/// <summary>
		/// The editor shows a modal dialog.
		/// </summary>
		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			return UITypeEditorEditStyle.Modal;
		}

		/// <summary>
		/// Shows the dialog, starting from the current path, and returns the chosen path.
		/// </summary>
		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			SaveFileDialog dialog = GetSaveFileDialog();
			string current = value as string;
			dialog.FileName = (current != null) ? current : String.Empty;
			SaveFileDialogSetup();
			if (dialog.ShowDialog() == DialogResult.OK)
				return dialog.FileName;
			return value;
		}

		/// <summary>
		/// Configures the dialog before it is shown. The base offers all files.
		/// </summary>
		protected virtual void SaveFileDialogSetup()
		{
			SaveFileDialog dialog = GetSaveFileDialog();
			dialog.Filter = "All files (*.*)|*.*";
			dialog.Title = "Save File";
		}

		/// <summary>
		/// The dialog this editor shows.
		/// </summary>
		protected SaveFileDialog GetSaveFileDialog()
		{
			if (_saveFileDialog == null)
				_saveFileDialog = new SaveFileDialog();
			return _saveFileDialog;
		}
	}
}
