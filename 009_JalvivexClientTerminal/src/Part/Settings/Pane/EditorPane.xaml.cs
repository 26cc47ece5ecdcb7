/*
 * Stacks editor controls from the top down in a DockPanel, wrapping each one in a Grid that
 * supplies the margin and alignment. Each added editor is recorded so that Clear can dispose of
 * it. Small extension methods return their argument so that editors and panes can be configured in
 * fluent chains.
 */
using System.Collections.Generic;
using Jalvivex.ClientTerminal.Framework.Settings.Library;
using Jalvivex.Config.Reader.Impl.Base;

namespace Jalvivex.ClientTerminal.Part.Settings.Pane
{
	using System.Windows.Controls;
	using System.Windows.Data;
	using System.Windows;

	public partial class EditorPane : IEditorPane
	{
		private readonly List<IEditorItem> editors = new List<IEditorItem>();

		public EditorPane()
		{
			InitializeComponent();
		}

		public void AddEditor(IEditorItem editor, bool stretchVertically = false)
		{
			editors.Add(editor);
			var editorControl = editor.EditorControl;
			editorControl.HorizontalAlignment = HorizontalAlignment.Stretch;
			editorControl.VerticalAlignment = VerticalAlignment.Stretch;
			// Stretching editors get side margins only and fill the vertical space; other editors
			// get 5 units of margin above and below and sit at the top.
			var grid =
				new Grid
				{
					HorizontalAlignment = HorizontalAlignment.Stretch,
					VerticalAlignment = stretchVertically ? VerticalAlignment.Stretch : VerticalAlignment.Top,
					Margin = stretchVertically ? new Thickness(8, 0, 8, 0) : new Thickness(8, 5, 8, 5)
				};
			DockPanel.SetDock(grid, Dock.Top);
			grid.Children.Add(editorControl);
			// The wrapper's Visibility is bound to the editor's own Visibility. When the editor is
			// hidden or collapsed, its margin-carrying wrapper goes with it and leaves no empty
			// gap.
			var bindingExpression = new Binding(ReaderBase.GetPropertyName(() => editorControl.Visibility))
			{
				Source = editorControl
			};
			grid.SetBinding(VisibilityProperty, bindingExpression);
			dockPanel.Children.Add(grid);
		}

		public void Clear()
		{
			// The controls are removed from the panel before their editors are disposed.
			dockPanel.Children.Clear();
			foreach (var editorItem in editors)
				editorItem.Dispose();
			editors.Clear();
		}
	}

	public static class BindableEditorItemExtensions
	{
		/// <summary>
		/// Runs an action on the editor and returns the same instance, so the editor can be
		/// configured inline while keeping its concrete type.
		/// </summary>
		public static TEditorItem Apply<TEditorItem>(this TEditorItem editor, System.Action<TEditorItem> action) where TEditorItem : IEditorItem
		{
			action(editor);
			return editor;
		}
	}

	public static class EditorPaneExtensions
	{
		public static IEditorPane AddCustomEditor(this IEditorPane editorPane, IEditorItem editor, bool stretchVertically = false)
		{
			editorPane.AddEditor(editor, stretchVertically);
			return editorPane;
		}
	}
}
