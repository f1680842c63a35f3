using System;
using System.Runtime.InteropServices;
                    
namespace omsc                    
{                    
	/// <summary>
	/// This is an IUnknown-based COM interface, so the order of its members defines the vtable
	/// slots. Adding, removing or reordering members breaks calls into the card library.
	/// </summary>
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]                    
	[Guid("7C379EB8-FA56-4C5D-B99A-51ED8102C3B9")]                    
	internal interface omscGcc                    
	{                    
		/// <summary>Query to check whether the Fingerprint 1 image is available on the card.</summary>                    
		[PreserveSig]                    
		string getfp1Ind();                    
                    
		/// <summary>Query to check whether the Fingerprint 2 image is available on the card.</summary>                    
		[PreserveSig]                    
		string getfp2Ind();                    
                    
		/// <summary>Returns the Fingerprint indicator for a given index.</summary>                    
		[PreserveSig]                    
		string FingerPrintIndicator(int fingerIndex);                    
                    
		/// <summary>Retrieves the Civil ID number from the ID Card.</summary>                    
		[PreserveSig]                    
		string getId();                    
                    
		/// <summary>Retrieves the English Name of the holder from the ID Card.</summary>                    
		[PreserveSig]                    
		string getNameEn();                    
                    
		/// <summary>Retrieves the Serial number of the card from the ID Card.</summary>                    
		[PreserveSig]                    
		string getCardSN();                    
                    
		/// <summary>Gets the Expiry date number from the ID Card.</summary>                    
		[PreserveSig]                    
		string getCardExpDate();                    
                    
		/// <summary>Retrieves the English Nationality of the holder from the ID Card.</summary>                    
		[PreserveSig]                    
		string getNationalityEn();                    
                    
		/// <summary>
		/// PreserveSig passes the native return value straight through, so failures here are not
		/// turned into exceptions. Members declared without PreserveSig turn a failing HRESULT into
		/// an exception.
		/// </summary>
		[PreserveSig]                    
		void close();                    
                    
		/// <summary>Retrieves the English Gender of the holder from the ID Card.</summary>                    
		[PreserveSig]                    
		string getGenderEn();                    
                    
		/// <summary>Starts the reader. Reads all data from card.</summary>                    
		[PreserveSig]                    
		void start();                    
                    
		/// <summary>Gets the Date of Birth from the ID Card.</summary>                    
		[PreserveSig]                    
		string getDateOfBirth();                    
                    
		/// <summary>Retrieves the Arabic Name of the holder from the ID Card.</summary>                    
		[PreserveSig]                    
		string getNameAr();                    

		/// <summary>Retrieves the Fingerprint 1 minutiae from the ID Card.</summary>
		byte[] getfp1Men();

		/// <summary>Retrieves the Fingerprint 2 minutiae from the ID Card.</summary>
		byte[] getfp2Men();

		/// <summary>Starts the given reader. Reads all data from card.</summary>
		void start(string readerName);

		/// <summary>
		/// This is separate from ErrorCode below, since the names differ only in case. The manager
		/// reads ErrorCode.
		/// </summary>
		int errorCode
		{
			get;
		}

		/// <summary>
		/// This is returned as eight digits, year first. The manager slices it by position.
		/// </summary>
		string CardExpiryDate
		{
			get;
		}

		/// <summary>
		/// This has the same eight-digit, year-first layout as the expiry date.
		/// </summary>
		string CardIssueDate
		{
			get;
		}

		int CardReadTime
		{
			get;
		}

		string CardSerialNumber
		{
			get;
		}

		string CivilNumber
		{
			get;
		}

		/// <summary>
		/// This has the same eight-digit, year-first layout as the card dates.
		/// </summary>
		string DateOfBirth
		{
			get;
		}

		/// <summary>
		/// The manager treats a value of 3 as a failed card read.
		/// </summary>
		int ErrorCode
		{
			get;
		}

		string Fingerprint1Indicator
		{
			get;
		}

		byte[] Fingerprint1Minutiae
		{
			get;
		}

		string Fingerprint2Indicator
		{
			get;
		}

		byte[] Fingerprint2Minutiae
		{
			get;
		}

		/// <summary>
		/// The manager searches this value for the exact text "Female".
		/// </summary>
		string GenderEng
		{
			get;
		}

		bool IsCitizen
		{
			get;
		}

		bool IsResident
		{
			get;
		}

		string NameArb
		{
			get;
		}

		string NameEng
		{
			get;
		}

		/// <summary>
		/// The manager compares this value with "OMANI" after converting it to upper case.
		/// </summary>
		string NationalityEng
		{
			get;
		}
	}                    
}                
