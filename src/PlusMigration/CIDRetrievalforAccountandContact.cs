using QuickBooks.AppShell.Core.Interfaces;
using QuickBooks.Diagnostics.Logger;
using System.Collections.Generic;
using System.Web.UI;

namespace QuickBooks.AppShell.Plugins.PlusMigration
{
    class CustomerAccountPayload
    {
        public IList<AccountDetails> accountDetails { get; set; }
    }
    public class AccountDetails
    {
        public string accountId { get; set; }
        public string accountNumber { get; set; }

        public AccountInfoDetail accountInfoDetail { get; set; }
    }
    public class AccountInfoDetail
    {
        public string accountName { get; set; }
        public string phone { get; set; }
        public Contact contacts { get; set; }
        public Address addresses { get; set; }
    }

    public class Contact
    {
        public IList<ContactDetails> contacts { get; set; }
    }
    public class ContactDetails
    {
        public string contactId { get; set; }
        public string contactNumber { get; set; }
        public string authID { get; set; }
        public ContactInfo contactInfo { get; set; }
        public bool primary { get; set; }
    }
    public class Phone
    {
        public IList<PhoneDetails> phones { get; set; }
    }
    public class PhoneDetails
    {
        public string phoneNumber { get; set; }
        public string phoneExt { get; set; }
        public string type { get; set; }
    }
    public class Address
    {
        public IList<AddressDetail> addresses { get; set; }
    }
    public class AddressDetail
    {
        public string addressId { get; set; }
        public string addressNumber { get; set; }
        public AddressInfo addressInfo { get; set; }
        public bool primary { get; set; }
    }
}
