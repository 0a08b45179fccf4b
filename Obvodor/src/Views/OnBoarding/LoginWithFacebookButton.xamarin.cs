/*
 * Declares a LoginWithButton subclass whose constructor adds no behavior of its own.
 */
namespace Obvodor.Views.OnBoarding
{
    public class LoginWithFacebookButton : LoginWithButton
    {
        public LoginWithFacebookButton(){
                    
        }
    }
}
