/*
 * User control that shows the text bound to its Text dependency property in its message element.
 */
using System.Windows;
using System.Windows.Controls;

namespace Plugin.Ixtano.App.Wpf.Controls
{
	/// <title>Компонент информационной панели</title>
	/// <description>Компонент информационной панели</description>
	public partial class LoadPanel : UserControl
	{
		/// <summary>
		/// No default value is given, so Text starts as null; each change runs
		/// OnTextChangedCallBack.
		/// </summary>
		public static readonly DependencyProperty TextProperty = System.Windows.DependencyProperty.Register(nameof(Text), typeof(string), typeof(LoadPanel), new PropertyMetadata(OnTextChangedCallBack));

		/// <summary>
		/// Текст
		/// </summary>
		public string Text
		{
			get { return (string)GetValue(TextProperty); }
			set { SetValue(TextProperty, value); }
		}

		/// <summary>
		/// Компонент информационной панели
		/// </summary>
		public LoadPanel()
		{
			InitializeComponent();
		}

		private static void OnTextChangedCallBack(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			((LoadPanel)sender)?.OnTextChanged(e.NewValue as string);
		}

		/// <summary>
		/// Virtual so that a subclass can replace how the new text is shown.
		/// </summary>
		protected virtual void OnTextChanged(string value)
		{
			this.message.Text = value;
		}
	}
}
