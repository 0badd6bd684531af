/*
 * Sets a contact row's height from how many of its optional text fields are filled.
 */
using Xamarin.Forms;

namespace App1
{
    public class ContactCell : ViewCell
    {
        public ContactCell()
        {

        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // The cast throws if the binding context holds any type other than Contact.
            var item = (Contact)BindingContext;
            // A cleared or recycled cell has no contact.
            if (item == null)
                return;
            // Each non-empty field among email, occupation, phone, profession and scientific title
            // adds 10 to a base of 70. For example, email and phone alone give 50 + 2*10 + 20 =
            // 90, and all five give 120.
            int heightDetermination = 0;
            if (item.email != null && item.email.Length > 0)
                heightDetermination++;
            if (item.occupation != null && item.occupation.Length > 0)
                heightDetermination++;
            if (item.phone != null && item.phone.Length > 0)
                heightDetermination++;
            if (item.profession != null && item.profession.Length > 0)
                heightDetermination++;
            if (item.scientific_title != null && item.scientific_title.Length > 0)
                heightDetermination++;
            Height = 50 + (heightDetermination * 10 )+ 20;
        }
    }
}
