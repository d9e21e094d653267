/*
 * Declares a PropertyChanging event typed with the library's own handler delegate.
 */
namespace Jaldelor
{
	public interface INotifyPropertyChanging
	{
		event PropertyChangingEventHandler PropertyChanging;
	}
}
