/*
 * Declares the abstract base for a main screen, a UserControl whose subclasses must implement
 * Start.
 */
using GALLANIX;
using GALLANIX.MVVM;
using TELTALIA.Models;
using TELTALIA.ViewModels;
using TELTALIA.ViewModels.Mobile;
using Microsoft.Extensions.DependencyInjection;
using Noesis;
using Serilog;
using UnityEngine;

namespace TELTALIA.Views
{
	public abstract class MainView : UserControl
	{
		public abstract void Start();
	}
}
