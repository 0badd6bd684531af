/*
 * Holds app-wide static values. These are hex colour strings without a leading #, which callers
 * pass to Color.FromHex, and parameters for encryption. They also include a base API URL that ends
 * with an open proc query parameter for callers to append to, and the navigation bar icon path.
 */
namespace App1
{
    public class Constants
    {
        public Constants()
        {
        }
        public static string MainBackground = "DFDFDF";
        public static string SecondStory = "818286";
        public static string MainLetterColor = "000000";
        public static string OurOrange = "F78F1E";
        public static string GreyBack= "DCDCDC";
        public static string GreyDark = "252526";
        public static string GreySoft = "989898";

        //Salt for encryption
        public static string InvPassPhrase = "<PASS_PHRASE>";
        public static string InvSaltValue = "<SALT_VALUE>";
        public static int PasswordIterations = 2;
        public static string InitVector = "<INIT_VECTOR_16>";
        public static int KeySize = 256;

        //URL
        public static string MainURL = "http://api.meetme-events.example/data_api.aspx?action=meetme&proc=";

        public static string BarColor = "000000";

        public static string NavBarIcon = "Images/figure.png";
    }
}
