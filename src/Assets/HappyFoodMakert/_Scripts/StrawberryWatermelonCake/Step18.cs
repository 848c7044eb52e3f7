/*
 * Runs the inherited cutting step without its voice-over, then goes to step 19.
 */
namespace StrawberryWatermelonCake
{
    public class Step18 : Step17
    {

        protected override void OnNextButtonClick()
        {
            GoStep(19, false, false);
        }


        protected override void PlayVO()
        {
            
        }
    }


}
