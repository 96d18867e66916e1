// Stand-in for Aspose.Email, which is not served (paid licence), and no served package reads the
// .pst format. PersonalStorage reads a stand-in store instead: an XML file of nested <folder>
// elements holding <message> elements, under whatever file name the user picks (README.md shows
// one). License refuses every licence.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Aspose.Email.Outlook;

namespace Aspose.Email
{
    public class License
    {
        public void SetLicense(Stream stream)
        {
            throw new InvalidOperationException("The Aspose.Email stand-in accepts no licence.");
        }
    }
}

namespace Aspose.Email.Outlook.Pst
{
    public class PersonalStorage : IDisposable
    {
        private readonly XElement _store;

        private PersonalStorage(XElement store)
        {
            _store = store;
        }

        public static PersonalStorage FromFile(string path)
        {
            XElement store = XDocument.Load(path).Root;
            if (store.Name != "store")
            {
                throw new InvalidDataException("Not a personal storage file: " + path);
            }
            return new PersonalStorage(store);
        }

        public FolderInfo RootFolder
        {
            get { return new FolderInfo(_store); }
        }

        public FolderInfo GetFolderById(string entryId)
        {
            return new FolderInfo(_store.Descendants("folder").ElementAt(int.Parse(entryId, CultureInfo.InvariantCulture)));
        }

        public MapiMessage ExtractMessage(MessageInfo messageInfo)
        {
            return new MapiMessage(messageInfo.Element);
        }

        /// <summary>
        /// This releases nothing, because FromFile loads the whole XML store into memory;
        /// Aspose.Email's PersonalStorage keeps the store file open until it is disposed.
        /// </summary>
        public void Dispose()
        {
        }
    }

    public class FolderInfo
    {
        private readonly XElement _folder;

        internal FolderInfo(XElement folder)
        {
            _folder = folder;
        }

        public string DisplayName
        {
            get { return (string)_folder.Attribute("name") ?? ""; }
        }

        public string ContainerClass
        {
            get { return (string)_folder.Attribute("class") ?? ""; }
        }

        public int ContentCount
        {
            get { return _folder.Elements("message").Count(); }
        }

        // The folder's place among all folders of the store, in document order: the same each
        // time the store is opened.
        public string EntryId
        {
            get { return _folder.Document.Root.Descendants("folder").ToList().IndexOf(_folder).ToString(CultureInfo.InvariantCulture); }
        }

        public List<FolderInfo> GetSubFolders()
        {
            return _folder.Elements("folder").Select(folder => new FolderInfo(folder)).ToList();
        }

        public MessageInfoCollection GetContents()
        {
            MessageInfoCollection contents = new MessageInfoCollection();
            contents.AddRange(_folder.Elements("message").Select(message => new MessageInfo(message)));
            return contents;
        }

        public string RetrieveFullPath()
        {
            return string.Concat(_folder.AncestorsAndSelf("folder").Reverse().Select(folder => "\\" + (string)folder.Attribute("name")));
        }
    }

    public class MessageInfo
    {
        internal MessageInfo(XElement element)
        {
            Element = element;
        }

        internal XElement Element { get; private set; }
    }

    public class MessageInfoCollection : List<MessageInfo>
    {
    }
}

namespace Aspose.Email.Outlook
{
    public enum BodyContentType
    {
        PlainText,
        Html,
        Rtf
    }

    public enum MapiRecipientType
    {
        MAPI_TO,
        MAPI_CC,
        MAPI_BCC
    }

    public class MapiRecipient
    {
        public MapiRecipientType RecipientType { get; set; }

        public string DisplayName { get; set; }

        public string EmailAddress { get; set; }
    }

    public class MapiAttachment
    {
        public string FileName { get; set; }

        public byte[] BinaryData { get; set; }
    }

    public interface IMapiMessageItem
    {
    }

    public class MapiMessage : IMapiMessageItem
    {
        private readonly XElement _message;
        private readonly string _body;

        internal MapiMessage(XElement message)
        {
            _message = message;
            MessageClass = (string)message.Attribute("class") ?? "IPM.Note";
            Subject = (string)message.Attribute("subject");
            SenderName = (string)message.Attribute("senderName");
            SenderEmailAddress = (string)message.Attribute("senderEmail");
            DeliveryTime = ReadDate((string)message.Attribute("delivered"));
            Recipients = new List<MapiRecipient>();
            AddRecipients("to", MapiRecipientType.MAPI_TO);
            AddRecipients("cc", MapiRecipientType.MAPI_CC);
            AddRecipients("bcc", MapiRecipientType.MAPI_BCC);
            Attachments = message.Elements("attachment").Select(attachment => new MapiAttachment
            {
                FileName = (string)attachment.Attribute("name"),
                BinaryData = Convert.FromBase64String(attachment.Value)
            }).ToList();
            XElement body = message.Element("body");
            if (body != null)
            {
                BodyType = (BodyContentType)Enum.Parse(typeof(BodyContentType), (string)body.Attribute("type") ?? "PlainText");
                _body = body.Value;
            }
        }

        public string MessageClass { get; private set; }

        public string Subject { get; private set; }

        public string SenderName { get; private set; }

        public string SenderEmailAddress { get; private set; }

        public DateTime DeliveryTime { get; private set; }

        public List<MapiRecipient> Recipients { get; private set; }

        public List<MapiAttachment> Attachments { get; private set; }

        public BodyContentType BodyType { get; private set; }

        /// <summary>
        /// In this stub Body is null unless the body type is PlainText; in Aspose.Email, Body also
        /// holds the plain-text body of HTML and RTF messages.
        /// </summary>
        public string Body
        {
            get { return BodyType == BodyContentType.PlainText ? _body : null; }
        }

        public string BodyHtml
        {
            get { return BodyType == BodyContentType.Html ? _body : null; }
        }

        public string BodyRtf
        {
            get { return BodyType == BodyContentType.Rtf ? _body : null; }
        }

        // A contact, appointment or task by the message class; any other message is itself.
        public IMapiMessageItem ToMapiMessageItem()
        {
            string messageClass = MessageClass.ToLowerInvariant();
            if (messageClass.StartsWith("ipm.contact"))
            {
                return (IMapiMessageItem)Fill(new MapiContact(), _message);
            }
            if (messageClass.StartsWith("ipm.appointment"))
            {
                return (IMapiMessageItem)Fill(new MapiCalendar(), _message);
            }
            if (messageClass.StartsWith("ipm.task"))
            {
                return (IMapiMessageItem)Fill(new MapiTask(), _message);
            }
            return this;
        }

        private void AddRecipients(string elementName, MapiRecipientType recipientType)
        {
            Recipients.AddRange(_message.Elements(elementName).Select(recipient => new MapiRecipient
            {
                RecipientType = recipientType,
                DisplayName = (string)recipient.Attribute("name"),
                EmailAddress = (string)recipient.Attribute("email")
            }));
        }

        private static DateTime ReadDate(string value)
        {
            return value == null ? DateTime.MinValue : DateTime.Parse(value, CultureInfo.InvariantCulture);
        }

        // Sets each string or date property from the element's attribute of the same name (in any
        // case), and each other property from the child element of the same name.
        private static object Fill(object item, XElement element)
        {
            foreach (PropertyInfo property in item.GetType().GetProperties())
            {
                XAttribute attribute = element == null ? null : element.Attributes().FirstOrDefault(a => string.Equals(a.Name.LocalName, property.Name, StringComparison.OrdinalIgnoreCase));
                if (property.PropertyType == typeof(string))
                {
                    property.SetValue(item, (string)attribute, null);
                }
                else if (property.PropertyType == typeof(DateTime))
                {
                    property.SetValue(item, ReadDate((string)attribute), null);
                }
                else
                {
                    property.SetValue(item, Fill(Activator.CreateInstance(property.PropertyType), element == null ? null : element.Element(property.Name)), null);
                }
            }
            return item;
        }
    }

    public class MapiCalendar : IMapiMessageItem
    {
        public string Subject { get; set; }

        public string Location { get; set; }

        public DateTime StartDate { get; set; }

        public DateTime EndDate { get; set; }
    }

    public class MapiTask : IMapiMessageItem
    {
        public string Subject { get; set; }

        public DateTime StartDate { get; set; }

        public DateTime DueDate { get; set; }
    }

    public class MapiContact : IMapiMessageItem
    {
        public ContactName NameInfo { get; set; }

        public ContactWork ProfessionalInfo { get; set; }

        public ContactPersonal PersonalInfo { get; set; }

        public ContactAddresses PhysicalAddresses { get; set; }

        public ContactElectronicAddresses ElectronicAddresses { get; set; }

        public ContactTelephones Telephones { get; set; }
    }

    /// <summary>
    /// This stub has only three name fields; Aspose.Email's ContactName also has others, such as
    /// GivenName and Surname.
    /// </summary>
    public class ContactName
    {
        public string DisplayName { get; set; }

        public string Initials { get; set; }

        public string Nickname { get; set; }
    }

    public class ContactWork
    {
        public string CompanyName { get; set; }

        public string DepartmentName { get; set; }

        public string ManagerName { get; set; }

        public string OfficeLocation { get; set; }

        public string Profession { get; set; }

        public string Title { get; set; }

        public string Assistant { get; set; }
    }

    public class ContactPersonal
    {
        public string PersonalHomePage { get; set; }

        public string BusinessHomePage { get; set; }

        public string SpouseName { get; set; }
    }

    public class ContactAddresses
    {
        public ContactAddress HomeAddress { get; set; }

        public ContactAddress WorkAddress { get; set; }

        public ContactAddress OtherAddress { get; set; }
    }

    public class ContactAddress
    {
        public string Address { get; set; }

        public string City { get; set; }

        public string Country { get; set; }

        public string CountryCode { get; set; }

        public string PostalCode { get; set; }

        public string PostOfficeBox { get; set; }

        public string StateOrProvince { get; set; }

        public string Street { get; set; }
    }

    public class ContactElectronicAddresses
    {
        public ContactElectronicAddress Email1 { get; set; }

        public ContactElectronicAddress Email2 { get; set; }

        public ContactElectronicAddress Email3 { get; set; }

        public ContactElectronicAddress HomeFax { get; set; }

        public ContactElectronicAddress BusinessFax { get; set; }
    }

    public class ContactElectronicAddress
    {
        public string DisplayName { get; set; }

        public string EmailAddress { get; set; }

        public string FaxNumber { get; set; }
    }

    public class ContactTelephones
    {
        public string AssistantTelephoneNumber { get; set; }

        public string Business2TelephoneNumber { get; set; }

        public string BusinessTelephoneNumber { get; set; }

        public string CallbackTelephoneNumber { get; set; }

        public string CarTelephoneNumber { get; set; }

        public string CompanyMainTelephoneNumber { get; set; }

        public string Home2TelephoneNumber { get; set; }

        public string HomeTelephoneNumber { get; set; }

        public string IsdnNumber { get; set; }

        public string MobileTelephoneNumber { get; set; }

        public string OtherTelephoneNumber { get; set; }

        public string PagerTelephoneNumber { get; set; }

        public string PrimaryTelephoneNumber { get; set; }

        public string RadioTelephoneNumber { get; set; }

        public string TelexNumber { get; set; }

        public string TtyTddPhoneNumber { get; set; }
    }
}
