/*
 * Shield interactor view adding nothing to the base interactor view.
 */
namespace LevelObjects
{
    public class ShieldInteractorView : InteractorView
    {
        
    }
}
