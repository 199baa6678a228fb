// Stand-in for the AvalonDock 1.x docking library, which NuGet does not serve.
// Only the members RiskMan and its plug-ins call: the documents are shown as tabs
// of a TabControl (DocumentPane); DockingManager.DocumentsSource adds and removes them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace AvalonDock
{
    /// <summary>Документ: вкладка с заголовком Title и кнопкой закрытия</summary>
    public class DocumentContent : TabItem, INotifyPropertyChanged
    {
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register(
            "Title", typeof(string), typeof(DocumentContent), new PropertyMetadata(null, (d, e) => ((DocumentContent)d).OnTitleChanged((string)e.NewValue)));

        private readonly TextBlock _title = new TextBlock();

        public event EventHandler Closed;

        public event PropertyChangedEventHandler PropertyChanged;

        public DocumentContent()
        {
            var close = new Button { Content = "×", Margin = new Thickness(6, 0, 0, 0), Padding = new Thickness(3, 0, 3, 0) };
            close.Click += (s, e) => Close();
            var header = new StackPanel { Orientation = Orientation.Horizontal };
            header.Children.Add(_title);
            header.Children.Add(close);
            Header = header;
        }

        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        internal DockingManager Manager { get; set; }

        private void OnTitleChanged(string title)
        {
            _title.Text = title;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Title"));
        }

        public void Activate()
        {
            IsSelected = true;
            Focus();
        }

        public void Close()
        {
            var source = Manager == null ? null : Manager.DocumentsSource as IList;
            if (source != null && source.Contains(this))
                source.Remove(this);
            else if (Parent is ItemsControl)
                ((ItemsControl)Parent).Items.Remove(this);
            Closed?.Invoke(this, EventArgs.Empty);
        }
    }

    /// <summary>Панель документов: вкладки</summary>
    public class DocumentPane : TabControl
    {
    }

    /// <summary>Панель, делящая место между частями</summary>
    public class ResizingPanel : DockPanel
    {
        /// <summary>
        /// Orientation is only stored here and nothing reads it: the panel lays out children as a
        /// plain DockPanel, by each child's Dock, with no splitters, while the library's
        /// ResizingPanel divides its space between children along this orientation.
        /// </summary>
        public Orientation Orientation { get; set; }
    }

    /// <summary>Менеджер: показывает документы из DocumentsSource во вкладках первой DocumentPane</summary>
    public class DockingManager : ContentControl
    {
        public static readonly DependencyProperty DocumentsSourceProperty = DependencyProperty.Register(
            "DocumentsSource", typeof(IEnumerable), typeof(DockingManager), new PropertyMetadata(null, (d, e) => ((DockingManager)d).OnSourceChanged(e)));

        public IEnumerable DocumentsSource
        {
            get { return (IEnumerable)GetValue(DocumentsSourceProperty); }
            set { SetValue(DocumentsSourceProperty, value); }
        }

        /// <summary>Открытые документы</summary>
        public List<DocumentContent> Documents
        {
            get { return Pane == null ? new List<DocumentContent>() : Pane.Items.OfType<DocumentContent>().ToList(); }
        }

        private DocumentPane Pane
        {
            get { return Find(Content as DependencyObject); }
        }

        private static DocumentPane Find(DependencyObject node)
        {
            if (node == null || node is DocumentPane)
                return node as DocumentPane;
            return LogicalTreeHelper.GetChildren(node).OfType<DependencyObject>().Select(Find).FirstOrDefault(p => p != null);
        }

        protected override void OnContentChanged(object oldContent, object newContent)
        {
            base.OnContentChanged(oldContent, newContent);
            Add(DocumentsSource);
        }

        private void OnSourceChanged(DependencyPropertyChangedEventArgs e)
        {
            if (e.OldValue is INotifyCollectionChanged)
                ((INotifyCollectionChanged)e.OldValue).CollectionChanged -= SourceCollectionChanged;
            if (e.NewValue is INotifyCollectionChanged)
                ((INotifyCollectionChanged)e.NewValue).CollectionChanged += SourceCollectionChanged;
            Add(e.NewValue as IEnumerable);
        }

        private void SourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            var pane = Pane;
            if (pane != null && e.Action == NotifyCollectionChangedAction.Reset)
            {
                foreach (var doc in Documents.Where(d => d.Manager == this))
                    pane.Items.Remove(doc);
            }
            if (pane != null && e.OldItems != null)
                foreach (var doc in e.OldItems.OfType<DocumentContent>())
                    pane.Items.Remove(doc);
            Add(e.NewItems);
        }

        private void Add(IEnumerable docs)
        {
            var pane = Pane;
            if (docs == null || pane == null)
                return;
            foreach (var doc in docs.OfType<DocumentContent>().Where(d => !pane.Items.Contains(d)))
            {
                doc.Manager = this;
                pane.Items.Add(doc);
            }
        }
    }
}
