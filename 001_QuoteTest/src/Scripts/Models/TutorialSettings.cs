
/*
 * Empty settings model that has only a no-argument constructor.
 */
namespace QuoteTest.Scripts.Models
{
    public class TutorialSettings
    {
		public TutorialSettings()
        {
		}
    }
}
