/*
 * Backs a contact form: string properties hold the entered fields and paired boolean flags mark
 * which ones failed validation, with each setter raising PropertyChanged so bound views refresh.
 * The submit command validates every field, builds a ContactUsPayload from the backing fields and
 * sends it through App.repository. On success it broadcasts a message and returns to the root
 * page; on failure it shows an alert. The back command returns to the root page without
 * validating.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Xamarin.Forms;
using System.Text.RegularExpressions;
using classroom.Data;
namespace classroom.Turorial
{
	public class ContactUsViewModel : INotifyPropertyChanged
	{

		private string firstName;

		public string FirstName
		{
			get { return firstName; }
			set { this.firstName = value; OnPropertyChanged("FirstName"); }
		}

		private bool invalidFirstName;

		public bool InvalidFirstName
		{
			get { return invalidFirstName; }
			set { this.invalidFirstName = value; OnPropertyChanged("InvalidFirstName"); }
		}

		private string lastName;

		public string LastName
		{
			get { return lastName; }
			set { this.lastName = value; OnPropertyChanged("LastName"); }
		}

		private bool invalidLastName;

		public bool InvalidLastName
		{
			get { return invalidLastName; }
			set { this.invalidLastName = value; OnPropertyChanged("InvalidLastName"); }
		}

		private string emailAddress;

		/// <summary>
		/// Five digits, optionally followed by a dash or space and four more digits: "12345" and
		/// "12345-6789" match, "1234" does not.
		/// </summary>
		private const string US_ZIP_REGEX = "^\\d{5}(?:[-\\s]\\d{4})?$";

		/// <summary>
		/// Letter-digit-letter, at most one space, then digit-letter-digit, with the allowed
		/// letters set per position; "K1A 0B1" and "K1A0B1" both match. The first letter class
		/// excludes W and Z, and matching is case-sensitive, so lowercase fails.
		/// </summary>
		private const string CA_ZIP_REGEX = "^([ABCEGHJKLMNPRSTVXY]\\d[ABCEGHJKLMNPRSTVWXYZ])\\ {0,1}(\\d[ABCEGHJKLMNPRSTVWXYZ]\\d)$";

		private const string EMAIL_REGEX = "^\\s*[\\w\\-\\+_']+(\\.[\\w\\-\\+_']+)*\\@[A-Za-z0-9]([\\w\\.-]*[A-Za-z0-9])?\\.[A-Za-z][A-Za-z\\.]*[A-Za-z]$";

		public string EmailAddress
		{
			get { return emailAddress; }
			set { this.emailAddress = value; OnPropertyChanged("EmailAddress"); }
		}

		private bool invalidEmail;

		public bool InvalidEmail
		{
			get { return invalidEmail; }
			set { this.invalidEmail = value; OnPropertyChanged("InvalidEmail"); }
		}

		private string zip;

		public string Zip
		{
			get { return zip; }
			set { this.zip = value; OnPropertyChanged("Zip"); }
		}

		private bool invalidZip;

		public bool InvalidZip
		{
			get { return invalidZip; }
			set { this.invalidZip = value; OnPropertyChanged("InvalidZip"); }
		}

		private string gradeLevel;

		public string GradeLevel
		{
			get { return gradeLevel; }
			set { this.gradeLevel = value; OnPropertyChanged("GradeLevel"); }
		}

		private bool invalidGradeLevel;

		public bool InvalidGradeLevel
		{
			get { return invalidGradeLevel; }
			set { this.invalidGradeLevel = value; OnPropertyChanged("InvalidGradeLevel"); }
		}

		private string school;

		public string School
		{
			get { return school; }
			set { this.school = value; OnPropertyChanged("School"); }
		}

		private bool invalidSchool;

		public bool InvalidSchool
		{
			get { return invalidSchool; }
			set { this.invalidSchool = value; OnPropertyChanged("InvalidSchool"); }
		}

		private string militaryAffilation;

		public string MilitaryAffilation
		{
			get { return militaryAffilation; }
			set { this.militaryAffilation = value; OnPropertyChanged("MilitaryAffilation"); }
		}

		private string etc;

		public string Etc
		{
			get { return etc; }
			set { this.etc = value; OnPropertyChanged("Etc"); }
		}

		private bool invalidMilitary;
		public bool InvalidMilitary
		{
			get { return invalidMilitary; }
			set { this.invalidMilitary = value; OnPropertyChanged("InvalidMilitary"); }
		}

		private bool checkedMilitary;

		public bool CheckedMilitary
		{
			get { return checkedMilitary; }
			set { this.checkedMilitary = value; OnPropertyChanged("CheckedMilitary"); }
		}

		private const string TARGET_EMAIL = "studentsupport@brightlearn.example";

		private const string SUBJECT = "Eligibility inquiry via BrightLearn mobile app";

		private ICommand backToLoginCommand;
		public ICommand BackToLoginCommand
		{
			get { return backToLoginCommand; }
		}

		private ICommand submitCommand;
		public ICommand SubmitCommand
		{
			get { return submitCommand; }
		}

		private Picker militaryPicker;

		/// <summary>
		/// Reads and writes the same field as MilitaryAffilation, so a value set through either
		/// property is what submission sends.
		/// </summary>
		public string SelectedMilitary
		{
			get { return militaryAffilation; }
			set { militaryAffilation = value; OnPropertyChanged("SelectedMilitary"); }
		}



		public ContactUsViewModel()
		{
			militaryPicker = new Picker { VerticalOptions = LayoutOptions.CenterAndExpand };
			backToLoginCommand = new Command(onBackToLogin);
			submitCommand = new Command(onSubmitAsync);
		}

		private void onBackToLogin()
		{
			Application.Current.MainPage.Navigation.PopToRootAsync();
		}

		/// <summary>
		/// Declared async void because Command wraps a parameterless action. When validation fails
		/// nothing is sent, and the flags set by checkValid stay for the view to display.
		/// </summary>
		private async void onSubmitAsync()
		{
			if (checkValid())
			{
				ContactUsPayload contactUsPayload = new ContactUsPayload(firstName, lastName, emailAddress,
		gradeLevel, school, zip, checkedMilitary, militaryAffilation, etc);
				// A false result keeps the user on this page with the entered values intact.
				var contactUsResult = await App.repository.ContactUsAsync(contactUsPayload);
				if (contactUsResult)
				{

					// Subscribers listening for "ContactUsSubmitted" from the Application receive
					// true before the form leaves the navigation stack.
					MessagingCenter.Send(Application.Current, "ContactUsSubmitted", true);
					await Application.Current.MainPage.Navigation.PopToRootAsync();
				}
				else
				{
					await Application.Current.MainPage.DisplayAlert("Submission Failed", "The Contact Us form was unable to be submitted. "
					 + "Please check your internet connection and try again.", "OK");
				}

			}
		}

		private Boolean IsUSOrCanadianZipCode(string zipCode)
		{
			// Null or empty input short-circuits to false before either regex runs; otherwise a
			// match on either country's format is enough.
			return notNullOrEmpty(zipCode) &&
				   (Regex.Match(zipCode, US_ZIP_REGEX).Success || Regex.Match(zipCode, CA_ZIP_REGEX).Success);
		}

		private Boolean notNullOrEmpty(string value)
		{
			// Whitespace is not trimmed, so " " counts as filled in.
			return value != null && value.Length > 0;
		}

		private Boolean checkEmail(string emailAddress)
		{
			return notNullOrEmpty(emailAddress) && Regex.Match(emailAddress, EMAIL_REGEX).Success;
		}

		/// <summary>
		/// Every flag is assigned before the result is computed, so all failing fields are marked
		/// at once instead of stopping at the first. The return reads the backing fields these
		/// setters just wrote.
		/// </summary>
		private Boolean checkValid()
		{
			InvalidFirstName = !notNullOrEmpty(firstName);
			InvalidLastName = !notNullOrEmpty(lastName);
			InvalidEmail = !checkEmail(emailAddress);
			InvalidGradeLevel = !notNullOrEmpty(gradeLevel);
			InvalidSchool = !notNullOrEmpty(school);
			InvalidZip = !IsUSOrCanadianZipCode(zip);
			// An affiliation is required only when the military box is checked. When it is
			// unchecked, the flag is cleared even if the affiliation is empty.
			InvalidMilitary = checkedMilitary && !notNullOrEmpty(militaryAffilation);

			return !invalidFirstName && !invalidLastName && !invalidEmail &&
			!invalidGradeLevel && !invalidSchool && !invalidZip && !invalidMilitary;
		}

		public event PropertyChangedEventHandler PropertyChanged;
		/// <summary>
		/// Every caller passes an explicit name, so the CallerMemberName default is never used.
		/// </summary>
		private void OnPropertyChanged([CallerMemberName] string name = "") =>
		PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
	}
}
