/*
 * The splash screen's view, adding nothing to BaseView.
 */
namespace ZALDELIA.DuskCityCompanion {
    public class SplashView : BaseView {
    }

}
