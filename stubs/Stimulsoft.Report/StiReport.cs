// Stand-in for the report engine of Stimulsoft Reports, which no registry here serves. It holds
// only what the program's files use, and renders no layout: Load reads the template file (.mrt)
// and takes its ReportName as the title (else the file name), RegData keeps the data under its name,
// and ShowWithWpf shows the title and each registered data source as a plain grid in a window,
// followed by the sub-reports. DesignWithWpf shows the same window; there is no designer.
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Linq;

namespace Stimulsoft.Report
{
    public class StiReport
    {
        private readonly List<KeyValuePair<string, object>> dataSources = new List<KeyValuePair<string, object>>();
        private string title = "Report";

        /// <summary>Reports shown after this one, in the same window.</summary>
        public List<StiReport> SubReports { get; } = new List<StiReport>();

        /// <summary>Reads the template file; a missing file throws as File.ReadAllText does.</summary>
        public void Load(string path)
        {
            string text = File.ReadAllText(path);
            title = FindTitle(text) ?? Path.GetFileNameWithoutExtension(path);
        }

        /// <summary>Keeps the data under the name; a second call with the same name replaces it.</summary>
        public void RegData(string name, object data)
        {
            dataSources.RemoveAll(source => source.Key == name);
            dataSources.Add(new KeyValuePair<string, object>(name, data));
        }

        public void ShowWithWpf()
        {
            var panel = new StackPanel { Margin = new Thickness(10) };
            AddTo(panel);
            var window = new Window
            {
                Title = title,
                Width = 900,
                Height = 650,
                FlowDirection = FlowDirection.RightToLeft,
                WindowStartupLocation = WindowStartupLocation.CenterScreen,
                Content = new ScrollViewer { Content = panel }
            };
            window.Show();
        }

        public void DesignWithWpf()
        {
            ShowWithWpf();
        }

        private void AddTo(StackPanel panel)
        {
            panel.Children.Add(new TextBlock
            {
                Text = title,
                FontSize = 20,
                FontWeight = FontWeights.Bold,
                Margin = new Thickness(0, 10, 0, 10)
            });
            foreach (KeyValuePair<string, object> source in dataSources)
            {
                panel.Children.Add(new TextBlock { Text = source.Key, FontWeight = FontWeights.SemiBold });
                panel.Children.Add(new DataGrid
                {
                    ItemsSource = AsRows(source.Value),
                    AutoGenerateColumns = true,
                    IsReadOnly = true,
                    MaxHeight = 400,
                    Margin = new Thickness(0, 4, 0, 12)
                });
            }
            foreach (StiReport subReport in SubReports)
            {
                subReport.AddTo(panel);
            }
        }

        // A list is shown as its rows, a single object as one row, nothing as no rows.
        private static IEnumerable AsRows(object data)
        {
            if (data == null)
            {
                return new object[0];
            }
            if (data is IListSource listSource)
            {
                return listSource.GetList();
            }
            if (data is IEnumerable rows && !(data is string))
            {
                return rows;
            }
            return new[] { data };
        }

        // The ReportName element of an XML template; null for a template without one.
        private static string FindTitle(string text)
        {
            try
            {
                string name = XDocument.Parse(text).Root?.Element("ReportName")?.Value.Trim();
                return string.IsNullOrEmpty(name) ? null : name;
            }
            catch (System.Xml.XmlException)
            {
                return null;
            }
        }
    }
}
