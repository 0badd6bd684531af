/*
 * Declares one call that stores a Contact and returns a string.
 */
namespace App1
{
    public interface SaveContactInterface
    {
        string SaveContact(Contact contact);
    }
}
