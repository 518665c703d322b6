/*
 * Declares callback delegates for closing or refreshing a form, single-method interfaces for
 * reporting an error or producing a value, and iTransferStatus, which reports the byte, file and
 * path counters of a transfer.
 */
using System.Windows.Forms;

namespace FastFileTransfer
{
//-------------------------------------------
//	Delegates
//-------------------------------------------

	public delegate void DelegateClose();
	public delegate void DelegateUpdateForm();

//-------------------------------------------

//-------------------------------------------
//	Functional interfaces
//-------------------------------------------
	
	public interface ReportError<T>
	{
		void ReportError(T message);
	}

	public interface Value<T>
	{
		T getValue();
	}
	
//-------------------------------------------

//-------------------------------------------
//	Interfaces
//-------------------------------------------

	public interface iTransferStatus
	{
		/// <summary>
		/// Byte totals are long, while file counts below are int.
		/// </summary>
		long getTotalBytes();
		long getTotalTransferedBytes();
		long getCurrentFileSize();
		long getCurrentFileTransferedBytes();
		long getTransferedBytesDifference();

		int getTotalFiles();
		int getFilesTransfered();

		string getBaseFolder();
		string getCurrentFullPath();
		string getCurrentFilePath();
		string getCurrentFolderPath();
		string getCurrentFileName();

		/// <summary>
		/// Buffer use comes back as a Value&lt;uint&gt;, read through its getValue method.
		/// </summary>
		Value<uint> getBufferUse();
	}
//-------------------------------------------
}
