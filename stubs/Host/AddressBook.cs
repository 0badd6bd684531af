// Stand-in for the phone's address book (a device): keeps each saved contact in a list.
using System.Collections.Generic;

namespace App1.Host
{
    public class AddressBook : SaveContactInterface
    {
        public List<Contact> Contacts { get; } = new List<Contact>();

        public string SaveContact(Contact contact)
        {
            Contacts.Add(contact);
            return "Contact saved";
        }
    }
}
