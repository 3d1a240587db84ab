using System;


namespace TruCheckUSB
{
	[Serializable()] 
	public class UserInfo
	{
		/// <summary>
		/// Copies field by field. Strings are immutable, so the copy shares no mutable state.
		/// </summary>
		public UserInfo(UserInfo rhs)
		{
			this.userName = rhs.userName;
			this.companyName = rhs.companyName;
			this.logoURL = rhs.logoURL;
			this.batchNum = rhs.batchNum;
			this.jobNum = rhs.jobNum;
		}
		
		/// <summary>
		/// Starts every field as an empty string, so report labels need no null checks.
		/// </summary>
		public UserInfo()
		{
			String szEmpty = String.Empty;
			this.userName = szEmpty;
			this.companyName = szEmpty;
			this.logoURL = szEmpty;
			this.batchNum = szEmpty;
			this.jobNum = szEmpty;
		}

		/// <summary>
		/// Replaces null fields with empty strings, for example after deserialization or when a
		/// setter was given null.
		/// </summary>
		public void Validate()
		{
			if (userName == null)
				userName = String.Empty;
			if (companyName == null)
				companyName = String.Empty;
			if (logoURL == null)
				logoURL = String.Empty;
			if (batchNum == null)
				batchNum = String.Empty;
			if (jobNum == null)
				jobNum = String.Empty;
		}

		/// <summary>
		/// Gets or sets user name
		/// </summary>
		public String UserName
		{
			get
			{
				return this.userName;
			}
			// Setters accept null. Call Validate to restore empty strings.
			set
			{
				this.userName = value;
			}
		}

		/// <summary>
		/// Gets or sets company name
		/// </summary>
		public String CompanyName
		{
			get
			{
				return this.companyName;
			}
			set
			{
				this.companyName = value;
			}
		}

		/// <summary>
		/// Gets or sets grade logo image URL
		/// </summary>
		public String LogoImageURL
		{
			get
			{
				return this.logoURL;
			}
			set
			{
				this.logoURL = value;
			}
		}

		/// <summary>
		/// Gets or sets job number for labeling
		/// </summary>
		public String JobNumber
		{
			get
			{
				return this.jobNum;
			}
			set
			{
				this.jobNum = value;
			}
		}

		/// <summary>
		/// Gets or sets batch number for labeling
		/// </summary>
		public String BatchNumber
		{
			get
			{
				return this.batchNum;
			}
			set
			{
				this.batchNum = value;
			}
		}

		private String userName;
		private String companyName;
		private String logoURL;
		private String jobNum;
		private String batchNum;
	}
}
