/*
 * Fills the preview pane for the message chosen in the header list. The handler finds the
 * MapiMessage by the header's index, in either the search results or the full list. It fills the
 * From, Subject, Date, To and Cc boxes, saves attachments into the temp folder and lists them with
 * icons, and writes the body to a temp file. Contacts, appointments and tasks also get an HTML
 * summary of their fields and a frame page that stacks the summary above the body, and the browser
 * shows that page. Other items show the body file directly. The body, summary and frame files use
 * fixed names, so each selection overwrites the files of the one before.
 */
using Aspose.Email.Outlook;
using System;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace PSTtoMBOXConverter
{
	public partial class Form1 : Form
	{
		/// <summary>
		/// Runs when the selection in lstvMailHeader changes and returns at once when nothing is
		/// selected. Errors that the inner catches don't absorb land in the outer catch, which
		/// shows a message box. Controls updated before the failing step keep their new values.
		/// </summary>
		private void OnMessageSelected(object sender, EventArgs e)
		{
			object selectedObject = lstvMailHeader.SelectedObject;
			if (selectedObject == null)
			{
				return;
			}
			// The direct cast sits outside the try block, so a selected object of another type
			// throws here instead of reaching the message box handler.
			clsMessageHeader header = (clsMessageHeader)selectedObject;
			if (header != null)
			{
				try
				{
					// header.no is the message's position in whichever list is active, so the
					// numbering in the header list must match that list.
					int index = header.no;
					// A non-null searchResult.MessageList means a search is active and the index
					// points into the search results; otherwise it points into msgList. An index
					// out of range throws and is reported by the outer catch.
					MapiMessage message = (searchResult.MessageList != null) ? searchResult.MessageList[index] : msgList[index];
					// Each list is built as "Name<address>" entries joined by "; ". For example,
					// To recipients A (a@x) and B (b@y) give "A<a@x>; B<b@y>".
					string toList = "";
					string ccList = "";
					string bccList = "";
					// A failure while reading recipients is swallowed. The lists keep whatever was
					// built before the failure, and the preview goes on with them.
					try
					{
						foreach (MapiRecipient recipient in message.Recipients)
						{
							if (recipient.RecipientType == MapiRecipientType.MAPI_TO)
							{
								// The separator is added only when the list already holds an
								// entry, so the result never starts with "; ".
								toList = toList + (toList == "" ? "" : "; ") + recipient.DisplayName + "<" + recipient.EmailAddress + ">";
							}
							if (recipient.RecipientType == MapiRecipientType.MAPI_CC)
							{
								ccList = ccList + (ccList == "" ? "" : "; ") + recipient.DisplayName + "<" + recipient.EmailAddress + ">";
							}
							if (recipient.RecipientType == MapiRecipientType.MAPI_BCC)
							{
								bccList = bccList + (bccList == "" ? "" : "; ") + recipient.DisplayName + "<" + recipient.EmailAddress + ">";
							}
						}
					}
					catch
					{
					}
					// From, Subject and Date come from the header row shown in the list, while To
					// and Cc come from the message's recipient list.
					txtFrom.Text = header.From;
					txtSubject.Text = header.Subject;
					txtDate.Text = header.Date;
					txtTo.Text = toList;
					txtCc.Text = ccList;
					// Clearing first keeps the previous message's attachments from staying in the
					// list.
					lvAttachments.Items.Clear();
					if (message.Attachments.Count > 0)
					{
						foreach (MapiAttachment attachment in message.Attachments)
						{
							// Each attachment has its own try, so one that fails to save is left
							// out of the list without stopping the others.
							try
							{
								// GetTempPath returns a path ending in a separator, so appending a
								// bare file name yields a file directly inside the temp folder.
								string tempFolder = Path.GetFullPath(Path.GetTempPath());
								// Path.GetFileName drops any directory part of the stored name, so
								// "docs\report.pdf" becomes tempFolder + "report.pdf". Two
								// attachments with the same name write to the same file, and the
								// later one wins.
								string attachmentPath = Path.GetFullPath(tempFolder + Path.GetFileName(attachment.FileName));
								// The attachment is skipped unless the resolved path lies strictly
								// inside the temp folder. An empty or null file name resolves to
								// the folder itself, which has the same length, so it is skipped
								// as well.
								if (attachmentPath.Length <= tempFolder.Length || !attachmentPath.StartsWith(tempFolder, StringComparison.OrdinalIgnoreCase))
								{
									continue;
								}
								WriteBytesToFile(attachmentPath, attachment.BinaryData);
								// The icon is taken from the file at attachmentPath, so the bytes
								// must be written before this call.
								lvAttachments.Items.Add(attachment.FileName, attachmentIcons.AddFileIcon(attachmentPath));
							}
							catch
							{
							}
						}
					}
					// The body file's name depends on the body type. HTML bodies go to temp.html
					// and plain text goes to temp.txt. Any other type is passed through
					// ConvertRtfToHtml and written as temp.html. A write failure here goes to the
					// outer catch, and the browser keeps its previous page.
					string bodyFile = Path.GetTempPath();
					if (message.BodyType == BodyContentType.Html)
					{
						bodyFile += "temp.html";
						File.WriteAllText(bodyFile, message.BodyHtml);
					}
					else if (message.BodyType == BodyContentType.PlainText)
					{
						bodyFile += "temp.txt";
						File.WriteAllText(bodyFile, message.Body);
					}
					else
					{
						bodyFile += "temp.html";
						File.WriteAllText(bodyFile, ConvertRtfToHtml(message.BodyRtf));
					}
					// The message class is lowercased and matched as a substring, so "IPM.Contact"
					// and any class containing it count as a contact. The checks run in the order
					// contact, appointment, task, and everything else falls through to the plain
					// body view.
					if (message.MessageClass.ToLower().Contains("ipm.contact"))
					{
						// details collects HTML fragments. Each non-empty field adds a bold label,
						// its value and a <br>. Null or empty fields add nothing, so a contact
						// with no filled fields gives an empty summary file.
						string details = "";
						// If the item can't be cast to MapiContact, the exception goes to the
						// outer catch and the preview is not updated.
						MapiContact contact = (MapiContact)message.ToMapiMessageItem();
						string displayName = contact.NameInfo.DisplayName;
						if (!string.IsNullOrEmpty(displayName))
						{
							details = details + "<b>Display Name: </b>" + displayName + "<br>";
						}
						string companyName = contact.ProfessionalInfo.CompanyName;
						if (!string.IsNullOrEmpty(companyName))
						{
							details = details + "<b>Company Name: </b>" + companyName + "<br>";
						}
						string departmentName = contact.ProfessionalInfo.DepartmentName;
						if (!string.IsNullOrEmpty(departmentName))
						{
							details = details + "<b>Department Name: </b>" + departmentName + "<br>";
						}
						string managerName = contact.ProfessionalInfo.ManagerName;
						if (!string.IsNullOrEmpty(managerName))
						{
							details = details + "<b>Manager Name: </b>" + managerName + "<br>";
						}
						string officeLocation = contact.ProfessionalInfo.OfficeLocation;
						if (!string.IsNullOrEmpty(officeLocation))
						{
							details = details + "<b>Office Location: </b>" + officeLocation + "<br>";
						}
						string profession = contact.ProfessionalInfo.Profession;
						if (!string.IsNullOrEmpty(profession))
						{
							details = details + "<b>Profession: </b>" + profession + "<br>";
						}
						string title = contact.ProfessionalInfo.Title;
						if (!string.IsNullOrEmpty(title))
						{
							details = details + "<b>Title: </b>" + title + "<br>";
						}
						string assistant = contact.ProfessionalInfo.Assistant;
						if (!string.IsNullOrEmpty(assistant))
						{
							details = details + "<b>Assistant: </b>" + assistant + "<br>";
						}
						string personalHomePage = contact.PersonalInfo.PersonalHomePage;
						if (!string.IsNullOrEmpty(personalHomePage))
						{
							details = details + "<b>Personal Home Page: </b>" + personalHomePage + "<br>";
						}
						string businessHomePage = contact.PersonalInfo.BusinessHomePage;
						if (!string.IsNullOrEmpty(businessHomePage))
						{
							details = details + "<b>Business Home Page: </b>" + businessHomePage + "<br>";
						}
						string spouseName = contact.PersonalInfo.SpouseName;
						if (!string.IsNullOrEmpty(spouseName))
						{
							details = details + "<b>Spouse Name: </b>" + spouseName + "<br>";
						}
						// These reads walk nested address objects. If one of them were null, the
						// resulting exception would end the whole preview through the outer catch.
						string homeAddress = contact.PhysicalAddresses.HomeAddress.Address;
						if (!string.IsNullOrEmpty(homeAddress))
						{
							details = details + "<b>Home Address: </b>" + homeAddress + "<br>";
						}
						string homeCity = contact.PhysicalAddresses.HomeAddress.City;
						if (!string.IsNullOrEmpty(homeCity))
						{
							details = details + "<b>Home City: </b>" + homeCity + "<br>";
						}
						string homeCountry = contact.PhysicalAddresses.HomeAddress.Country;
						if (!string.IsNullOrEmpty(homeCountry))
						{
							details = details + "<b>Home Country: </b>" + homeCountry + "<br>";
						}
						string homeCountryCode = contact.PhysicalAddresses.HomeAddress.CountryCode;
						if (!string.IsNullOrEmpty(homeCountryCode))
						{
							details = details + "<b>Home Country Code: </b>" + homeCountryCode + "<br>";
						}
						string homePostalCode = contact.PhysicalAddresses.HomeAddress.PostalCode;
						if (!string.IsNullOrEmpty(homePostalCode))
						{
							details = details + "<b>Home Postal Code: </b>" + homePostalCode + "<br>";
						}
						string homePostOfficeBox = contact.PhysicalAddresses.HomeAddress.PostOfficeBox;
						if (!string.IsNullOrEmpty(homePostOfficeBox))
						{
							details = details + "<b>Home Post Office Box: </b>" + homePostOfficeBox + "<br>";
						}
						string homeStateOrProvince = contact.PhysicalAddresses.HomeAddress.StateOrProvince;
						if (!string.IsNullOrEmpty(homeStateOrProvince))
						{
							details = details + "<b>Home State Or Province: </b>" + homeStateOrProvince + "<br>";
						}
						string homeStreet = contact.PhysicalAddresses.HomeAddress.Street;
						if (!string.IsNullOrEmpty(homeStreet))
						{
							details = details + "<b>Home Street: </b>" + homeStreet + "<br>";
						}
						string workAddress = contact.PhysicalAddresses.WorkAddress.Address;
						if (!string.IsNullOrEmpty(workAddress))
						{
							details = details + "<b>Work Address: </b>" + workAddress + "<br>";
						}
						string workCity = contact.PhysicalAddresses.WorkAddress.City;
						if (!string.IsNullOrEmpty(workCity))
						{
							details = details + "<b>Work City: </b>" + workCity + "<br>";
						}
						string workCountry = contact.PhysicalAddresses.WorkAddress.Country;
						if (!string.IsNullOrEmpty(workCountry))
						{
							details = details + "<b>Work Country: </b>" + workCountry + "<br>";
						}
						string workCountryCode = contact.PhysicalAddresses.WorkAddress.CountryCode;
						if (!string.IsNullOrEmpty(workCountryCode))
						{
							details = details + "<b>Work Country Code: </b>" + workCountryCode + "<br>";
						}
						string workPostalCode = contact.PhysicalAddresses.WorkAddress.PostalCode;
						if (!string.IsNullOrEmpty(workPostalCode))
						{
							details = details + "<b>Work Postal Code: </b>" + workPostalCode + "<br>";
						}
						string workPostOfficeBox = contact.PhysicalAddresses.WorkAddress.PostOfficeBox;
						if (!string.IsNullOrEmpty(workPostOfficeBox))
						{
							details = details + "<b>Work Post Office Box: </b>" + workPostOfficeBox + "<br>";
						}
						string workStateOrProvince = contact.PhysicalAddresses.WorkAddress.StateOrProvince;
						if (!string.IsNullOrEmpty(workStateOrProvince))
						{
							details = details + "<b>Work State Or Province: </b>" + workStateOrProvince + "<br>";
						}
						string workStreet = contact.PhysicalAddresses.WorkAddress.Street;
						if (!string.IsNullOrEmpty(workStreet))
						{
							details = details + "<b>Work Street: </b>" + workStreet + "<br>";
						}
						string otherAddress = contact.PhysicalAddresses.OtherAddress.Address;
						if (!string.IsNullOrEmpty(otherAddress))
						{
							details = details + "<b>Other Address: </b>" + otherAddress + "<br>";
						}
						string otherCity = contact.PhysicalAddresses.OtherAddress.City;
						if (!string.IsNullOrEmpty(otherCity))
						{
							details = details + "<b>Other City: </b>" + otherCity + "<br>";
						}
						string otherCountry = contact.PhysicalAddresses.OtherAddress.Country;
						if (!string.IsNullOrEmpty(otherCountry))
						{
							details = details + "<b>Other Country: </b>" + otherCountry + "<br>";
						}
						string otherCountryCode = contact.PhysicalAddresses.OtherAddress.CountryCode;
						if (!string.IsNullOrEmpty(otherCountryCode))
						{
							details = details + "<b>Other Country Code: </b>" + otherCountryCode + "<br>";
						}
						string otherPostalCode = contact.PhysicalAddresses.OtherAddress.PostalCode;
						if (!string.IsNullOrEmpty(otherPostalCode))
						{
							details = details + "<b>Other Postal Code: </b>" + otherPostalCode + "<br>";
						}
						string otherPostOfficeBox = contact.PhysicalAddresses.OtherAddress.PostOfficeBox;
						if (!string.IsNullOrEmpty(otherPostOfficeBox))
						{
							details = details + "<b>Other Post Office Box: </b>" + otherPostOfficeBox + "<br>";
						}
						string otherStateOrProvince = contact.PhysicalAddresses.OtherAddress.StateOrProvince;
						if (!string.IsNullOrEmpty(otherStateOrProvince))
						{
							details = details + "<b>Other State Or Province: </b>" + otherStateOrProvince + "<br>";
						}
						string otherStreet = contact.PhysicalAddresses.OtherAddress.Street;
						if (!string.IsNullOrEmpty(otherStreet))
						{
							details = details + "<b>Other Street: </b>" + otherStreet + "<br>";
						}
						// Each of the three email slots adds its display name and its address
						// separately, so a slot can show one without the other.
						string email1DisplayName = contact.ElectronicAddresses.Email1.DisplayName;
						if (!string.IsNullOrEmpty(email1DisplayName))
						{
							details = details + "<b>Email 1 Display Name: </b>" + email1DisplayName + "<br>";
						}
						string email1Address = contact.ElectronicAddresses.Email1.EmailAddress;
						if (!string.IsNullOrEmpty(email1Address))
						{
							details = details + "<b>Email 1 Address: </b>" + email1Address + "<br>";
						}
						string email2DisplayName = contact.ElectronicAddresses.Email2.DisplayName;
						if (!string.IsNullOrEmpty(email2DisplayName))
						{
							details = details + "<b>Email 2 Display Name: </b>" + email2DisplayName + "<br>";
						}
						string email2Address = contact.ElectronicAddresses.Email2.EmailAddress;
						if (!string.IsNullOrEmpty(email2Address))
						{
							details = details + "<b>Email 2 Address: </b>" + email2Address + "<br>";
						}
						string email3DisplayName = contact.ElectronicAddresses.Email3.DisplayName;
						if (!string.IsNullOrEmpty(email3DisplayName))
						{
							details = details + "<b>Email 3 Display Name: </b>" + email3DisplayName + "<br>";
						}
						string email3Address = contact.ElectronicAddresses.Email3.EmailAddress;
						if (!string.IsNullOrEmpty(email3Address))
						{
							details = details + "<b>Email 3 Address: </b>" + email3Address + "<br>";
						}
						string assistantTelephoneNumber = contact.Telephones.AssistantTelephoneNumber;
						if (!string.IsNullOrEmpty(assistantTelephoneNumber))
						{
							details = details + "<b>Assistant Telephone Number: </b>" + assistantTelephoneNumber + "<br>";
						}
						string business2TelephoneNumber = contact.Telephones.Business2TelephoneNumber;
						if (!string.IsNullOrEmpty(business2TelephoneNumber))
						{
							details = details + "<b>Business 2 Telephone Number: </b>" + business2TelephoneNumber + "<br>";
						}
						string businessTelephoneNumber = contact.Telephones.BusinessTelephoneNumber;
						if (!string.IsNullOrEmpty(businessTelephoneNumber))
						{
							details = details + "<b>Business Telephone Number: </b>" + businessTelephoneNumber + "<br>";
						}
						string callbackTelephoneNumber = contact.Telephones.CallbackTelephoneNumber;
						if (!string.IsNullOrEmpty(callbackTelephoneNumber))
						{
							details = details + "<b>Callback Telephone Number: </b>" + callbackTelephoneNumber + "<br>";
						}
						// The fax numbers are read from ElectronicAddresses, not Telephones,
						// although they sit in the summary among the phone numbers.
						string homeFaxNumber = contact.ElectronicAddresses.HomeFax.FaxNumber;
						if (!string.IsNullOrEmpty(homeFaxNumber))
						{
							details = details + "<b>Home Fax Number: </b>" + homeFaxNumber + "<br>";
						}
						string businessFaxNumber = contact.ElectronicAddresses.BusinessFax.FaxNumber;
						if (!string.IsNullOrEmpty(businessFaxNumber))
						{
							details = details + "<b>Business Fax Number: </b>" + businessFaxNumber + "<br>";
						}
						string carTelephoneNumber = contact.Telephones.CarTelephoneNumber;
						if (!string.IsNullOrEmpty(carTelephoneNumber))
						{
							details = details + "<b>Car Telephone Number: </b>" + carTelephoneNumber + "<br>";
						}
						string companyMainTelephoneNumber = contact.Telephones.CompanyMainTelephoneNumber;
						if (!string.IsNullOrEmpty(companyMainTelephoneNumber))
						{
							details = details + "<b>Company Main Telephone Number: </b>" + companyMainTelephoneNumber + "<br>";
						}
						string home2TelephoneNumber = contact.Telephones.Home2TelephoneNumber;
						if (!string.IsNullOrEmpty(home2TelephoneNumber))
						{
							details = details + "<b>Home 2 Telephone Number: </b>" + home2TelephoneNumber + "<br>";
						}
						string homeTelephoneNumber = contact.Telephones.HomeTelephoneNumber;
						if (!string.IsNullOrEmpty(homeTelephoneNumber))
						{
							details = details + "<b>Home Telephone Number: </b>" + homeTelephoneNumber + "<br>";
						}
						string isdnNumber = contact.Telephones.IsdnNumber;
						if (!string.IsNullOrEmpty(isdnNumber))
						{
							details = details + "<b>ISDN Number: </b>" + isdnNumber + "<br>";
						}
						string mobileTelephoneNumber = contact.Telephones.MobileTelephoneNumber;
						if (!string.IsNullOrEmpty(mobileTelephoneNumber))
						{
							details = details + "<b>Mobile Telephone Number: </b>" + mobileTelephoneNumber + "<br>";
						}
						string otherTelephoneNumber = contact.Telephones.OtherTelephoneNumber;
						if (!string.IsNullOrEmpty(otherTelephoneNumber))
						{
							details = details + "<b>Other Telephone Number: </b>" + otherTelephoneNumber + "<br>";
						}
						string pagerTelephoneNumber = contact.Telephones.PagerTelephoneNumber;
						if (!string.IsNullOrEmpty(pagerTelephoneNumber))
						{
							details = details + "<b>Pager Telephone Number: </b>" + pagerTelephoneNumber + "<br>";
						}
						string primaryTelephoneNumber = contact.Telephones.PrimaryTelephoneNumber;
						if (!string.IsNullOrEmpty(primaryTelephoneNumber))
						{
							details = details + "<b>Primary Telephone Number: </b>" + primaryTelephoneNumber + "<br>";
						}
						string radioTelephoneNumber = contact.Telephones.RadioTelephoneNumber;
						if (!string.IsNullOrEmpty(radioTelephoneNumber))
						{
							details = details + "<b>Radio Telephone Number: </b>" + radioTelephoneNumber + "<br>";
						}
						string telexNumber = contact.Telephones.TelexNumber;
						if (!string.IsNullOrEmpty(telexNumber))
						{
							details = details + "<b>Telex Number: </b>" + telexNumber + "<br>";
						}
						string ttyTddPhoneNumber = contact.Telephones.TtyTddPhoneNumber;
						if (!string.IsNullOrEmpty(ttyTddPhoneNumber))
						{
							details = details + "<b>TTY/TDD Phone Number: </b>" + ttyTddPhoneNumber + "<br>";
						}
						// Initials and nickname come from NameInfo but appear at the end of the
						// summary, after the phone numbers, following the order of these blocks.
						string initials = contact.NameInfo.Initials;
						if (!string.IsNullOrEmpty(initials))
						{
							details = details + "<b>Initials: </b>" + initials + "<br>";
						}
						string nickname = contact.NameInfo.Nickname;
						if (!string.IsNullOrEmpty(nickname))
						{
							details = details + "<b>Nickname: </b>" + nickname + "<br>";
						}
						// The summary is written to the tempDirectory field's folder with UTF-8
						// encoding. The body file was written under Path.GetTempPath, so the two
						// iframes may point into different folders.
						string detailsFile = tempDirectory + "temp.cont.html";
						if (File.Exists(detailsFile))
						{
							File.Delete(detailsFile);
						}
						using (StreamWriter detailsWriter = new StreamWriter(detailsFile, append: false, Encoding.UTF8))
						{
							detailsWriter.Write(details);
						}
						// frameFile stays empty if building the frame page fails before the path
						// is set, and the check below then skips navigating.
						string frameFile = "";
						string frameHtml = "<html><body>";
						// The page holds two iframes, each 49% of the height: the field summary on
						// top and the message body below. Their src values are plain local paths.
						frameHtml = frameHtml + "<iframe src=\"" + detailsFile + "\" style='height: 49%; width:100%' frameborder='0'></iframe>";
						frameHtml = frameHtml + "<iframe src=\"" + bodyFile + "\" style='height: 49%; width:100%' frameborder='0'></iframe>";
						frameHtml += "</body></html>";
						try
						{
							frameFile = tempDirectory + "temp-cont.html";
							if (File.Exists(frameFile))
							{
								File.Delete(frameFile);
							}
							using (StreamWriter frameWriter = new StreamWriter(frameFile, append: false, Encoding.UTF8))
							{
								frameWriter.Write(frameHtml);
							}
						}
						catch
						{
						}
						if (frameFile != "" && File.Exists(frameFile))
						{
							// new Uri turns the absolute local path into a file URI. If
							// tempDirectory were relative, the constructor would throw and the
							// outer catch would report it.
							webBrowserPreview.Url = new Uri(frameFile);
						}
					}
					else if (message.MessageClass.ToLower().Contains("ipm.appointment"))
					{
						// Appointments follow the same summary-and-frame pattern as contacts, with
						// start, end, location and subject as the fields.
						string details = "";
						MapiCalendar calendar = (MapiCalendar)message.ToMapiMessageItem();
						// DateTime.ToString uses the current culture and never returns an empty
						// string, so Start and End are always included.
						string start = calendar.StartDate.ToString();
						if (!string.IsNullOrEmpty(start))
						{
							details = details + "<b>Start: </b>" + start + "<br>";
						}
						string end = calendar.EndDate.ToString();
						if (!string.IsNullOrEmpty(end))
						{
							details = details + "<b>End: </b>" + end + "<br>";
						}
						// Location and Subject are added only when they hold text, so an
						// appointment without them shows just the two dates.
						if (calendar.Location != null)
						{
							string location = calendar.Location;
							if (!string.IsNullOrEmpty(location))
							{
								details = details + "<b>Location: </b>" + location + "<br>";
							}
						}
						if (calendar.Subject != null)
						{
							string subject = calendar.Subject;
							if (!string.IsNullOrEmpty(subject))
							{
								details = details + "<b>Subject: </b>" + subject + "<br>";
							}
						}
						// The appointment summary and frame reuse the contact branch's file names.
						// Selecting an item of any of these types overwrites what the last one
						// wrote.
						string detailsFile = tempDirectory + "temp.cont.html";
						if (File.Exists(detailsFile))
						{
							File.Delete(detailsFile);
						}
						using (StreamWriter detailsWriter = new StreamWriter(detailsFile, append: false, Encoding.UTF8))
						{
							detailsWriter.Write(details);
						}
						string frameFile = "";
						string frameHtml = "<html><body>";
						frameHtml = frameHtml + "<iframe src=\"" + detailsFile + "\" style='height: 49%; width:100%' frameborder='0'></iframe>";
						frameHtml = frameHtml + "<iframe src=\"" + bodyFile + "\" style='height: 49%; width:100%' frameborder='0'></iframe>";
						frameHtml += "</body></html>";
						try
						{
							frameFile = tempDirectory + "temp-cont.html";
							if (File.Exists(frameFile))
							{
								File.Delete(frameFile);
							}
							using (StreamWriter frameWriter = new StreamWriter(frameFile, append: false, Encoding.UTF8))
							{
								frameWriter.Write(frameHtml);
							}
						}
						catch
						{
						}
						if (frameFile != "" && File.Exists(frameFile))
						{
							webBrowserPreview.Url = new Uri(frameFile);
						}
					}
					else if (message.MessageClass.ToLower().Contains("ipm.task"))
					{
						// Tasks follow the same pattern again, showing Start, Due and Subject. As
						// with appointments, the date lines are always present because
						// DateTime.ToString is never empty.
						string details = "";
						MapiTask task = (MapiTask)message.ToMapiMessageItem();
						string start = task.StartDate.ToString();
						if (!string.IsNullOrEmpty(start))
						{
							details = details + "<b>Start: </b>" + start + "<br>";
						}
						string due = task.DueDate.ToString();
						if (!string.IsNullOrEmpty(due))
						{
							details = details + "<b>Due: </b>" + due + "<br>";
						}
						if (task.Subject != null)
						{
							string subject = task.Subject;
							if (!string.IsNullOrEmpty(subject))
							{
								details = details + "<b>Subject: </b>" + subject + "<br>";
							}
						}
						// The same fixed summary path is reused, and the old file is removed
						// before the new content is written.
						string detailsFile = tempDirectory + "temp.cont.html";
						if (File.Exists(detailsFile))
						{
							File.Delete(detailsFile);
						}
						using (StreamWriter detailsWriter = new StreamWriter(detailsFile, append: false, Encoding.UTF8))
						{
							detailsWriter.Write(details);
						}
						string frameFile = "";
						string frameHtml = "<html><body>";
						frameHtml = frameHtml + "<iframe src=\"" + detailsFile + "\" style='height: 49%; width:100%' frameborder='0'></iframe>";
						frameHtml = frameHtml + "<iframe src=\"" + bodyFile + "\" style='height: 49%; width:100%' frameborder='0'></iframe>";
						frameHtml += "</body></html>";
						try
						{
							// The frame page uses the same fixed name as in the other two
							// branches, so the browser always loads the newest one.
							frameFile = tempDirectory + "temp-cont.html";
							if (File.Exists(frameFile))
							{
								File.Delete(frameFile);
							}
							using (StreamWriter frameWriter = new StreamWriter(frameFile, append: false, Encoding.UTF8))
							{
								frameWriter.Write(frameHtml);
							}
						}
						catch
						{
						}
						if (frameFile != "" && File.Exists(frameFile))
						{
							webBrowserPreview.Url = new Uri(frameFile);
						}
					}
					else if (bodyFile != "" && File.Exists(bodyFile))
					{
						webBrowserPreview.Url = new Uri(bodyFile);
					}
				}
				catch (Exception ex)
				{
					// Only the exception text is shown. Fields and the attachment list already
					// filled for this selection stay as they are.
					MessageBox.Show(ex.Message);
				}
			}
		}
	}
}
