/*
 * Collects a beta feedback entry and sends it to the service. The user enters a comment, a type, a
 * rating and an email. The send handler copies these into a BetaComment, along with the build date
 * and the current log. It serializes that to JSON and passes it to ServiceInterface under the
 * "sendcomment" command. Any exception is shown to the user and logged, and the window closes
 * whether or not sending succeeded.
 */
using System.Windows;


using System.Windows.Controls;




namespace Dorvirel


{
    public partial class BetaFeedback : Window


    {


        public BetaFeedback()


        {


            InitializeComponent();


        }





        private void comboType_SelectionChanged(object sender, SelectionChangedEventArgs e)


        {





        }





        private void Sendbutton_Click(object sender, RoutedEventArgs e)


        {


            try


            {

                BetaComment b = new BetaComment();


                b.Comment = this.Feedback.Text;


                // With no type chosen the index is -1, so Type is never assigned and keeps its
                // initial value. Any index past 2 maps to "None".
                if (comboType.SelectedIndex != -1)


                {


                    if (comboType.SelectedIndex == 0)


                    {


                        b.Type = "Bug report";


                    }


                    else if (comboType.SelectedIndex == 1)


                    {


                        b.Type = "Feature Request";


                    }


                    else if (comboType.SelectedIndex == 2)


                    {


                        b.Type = "General Feedback";


                    }


                    else


                    {


                        b.Type = "None";


                    }


                }


                // Rating items are listed from 5 down to 1, so index 0 gives 5 and index 4 gives
                // 1. With nothing selected the index is -1, giving 0: not rated.
                b.Rating = comboRating.SelectedIndex < 0 ? 0 : 5 - comboRating.SelectedIndex;


                b.Email = EmailText.Text;


                b.Version = BuildInfo.BuildDate;


                b.LogFile = Logger.GetLog();


                // Serializing the whole object, log text included, lets it travel to the service
                // as a single string argument.
                string strData = Newtonsoft.Json.JsonConvert.SerializeObject(b);


                string Response;


                ServiceInterface.SendCommandToService("sendcomment", strData, out Response, false);


            }


            catch (System.Exception ex)


            {


                // A failure in building, serializing or sending is reported here and is not
                // rethrown to the caller.
                MessageBox.Show(ex.Message);


                Logger.Log("Error: " + ex.Message);


            }


            // Close runs after both success and failure, so a failed send leaves no open window to
            // retry from, and the typed text is lost.
            this.Close();

        }





        private void Cancelbutton_Click(object sender, RoutedEventArgs e)


        {


            this.Close();


        }


    }


}
