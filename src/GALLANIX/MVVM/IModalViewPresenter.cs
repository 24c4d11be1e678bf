/*
 * Contract for showing a Noesis view element as a modal and removing it.
 */
using Noesis;

namespace GALLANIX.MVVM
{
	public interface IModalViewPresenter
	{
		void Show(FrameworkElement view);
		void Remove(FrameworkElement view);
	}
}
