/*
 * Lets the user look up goods or service identifiers on a remote search service and pick one,
 * leaving its identifier and VAT value in public fields. A search posts the filter text, the
 * chosen kind label and the current page as JSON. It then binds the returned items to the grid and
 * stores the total count, from which the page count is derived. CreatePagination rebuilds the page
 * buttons from currentPage and pageCount. Each page button, and the previous and next buttons, set
 * currentPage and run the search again, so these three fields are state shared by every step.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Threading.Tasks;
using System.Windows.Media.Animation;
using System.Net.Http;
using System.Text;
using System.Text.Json;

namespace ObtaRex.UtilityPages
{
    /// <summary>
    /// Interaction logic for winStuffSearch.xaml
    /// </summary>
    public partial class winStuffSearch : Window
    {
        /// <summary>
        /// Divisor that turns the server's total count into a page count; it is not sent with the
        /// request, so page numbers line up only when it equals the number of items the service
        /// returns per page.
        /// </summary>
        private int pageSize = 20;
        /// <summary>
        /// 1-based page sent with each request and highlighted in the pager; a new search resets it
        /// to 1.
        /// </summary>
        private int currentPage = 1;
        private int pageCount = 1;
        /// <summary>
        /// Total hits reported by the last successful search; it keeps its previous value when a
        /// search throws.
        /// </summary>
        private int CountAllStuff;
        /// <summary>
        /// Set from the chosen row just before the window closes; stays null if the window is
        /// closed without a choice.
        /// </summary>
        public string TaxIdValue;
        public string TaxValue;

        /// <summary>
        /// Kind labels shown in the combo box; the selected label text itself, not its index, is
        /// sent as the request's type.
        /// </summary>
        private string[] StuffKinds = new[]
        {
            "شناسه عمومی تولید داخل",
            "شناسه عمومی خدمت",
            "شناسه عمومی وارداتی",
            "شناسه اختصاصی تولید داخل",
            "شناسه اختصاصی خدمت",
            "شناسه اختصاصی وارداتی",
        };

        public winStuffSearch()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Items must be empty before ItemsSource is set, and preselecting index 0 gives SearchData
        /// a valid label to send.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            lblPleaseWait.Visibility = Visibility.Hidden;

            cbxKindStuff.Items.Clear();
            cbxKindStuff.ItemsSource = StuffKinds;
            cbxKindStuff.SelectedIndex = 0;
        }
        private void Border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
                DragMove();
        }

        private void btnExit_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Runs one page of the search: shows the wait label, disables the search button, posts the
        /// request and binds the items and total. Even after an error it re-enables the UI, derives
        /// pageCount and redraws the pager; the grid and total then keep their previous values.
        /// </summary>
        private async Task SearchData()
        {
            lblPleaseWait.Visibility = Visibility.Visible;
            btnSearch.IsEnabled = false;

            var url = "https://stuffid.example/StuffId/search";

            // Serialized as an object with the keys query, type and page.
            var requestData = new { query = txtFilter.Text, type = StuffKinds[cbxKindStuff.SelectedIndex], page = currentPage };

            try
            {
            using (var client = new HttpClient())
            {
                var jsonContent = new StringContent(JsonSerializer.Serialize(requestData), Encoding.UTF8, "application/json");
                var request = new HttpRequestMessage(HttpMethod.Post, url);
                
                request.Content = jsonContent;
                request.Headers.Accept.ParseAdd("*/*");
                var response = await client.SendAsync(request);
                var responseBody = await response.Content.ReadAsStringAsync();
                
                // System.Text.Json matches names case-sensitively by default, so the lowercase
                // property names of StuffIdResponse and StuffIdItem are what bind to the response
                // keys.
                var responseData = JsonSerializer.Deserialize<StuffIdResponse>(responseBody);
                datagridStuffId.ItemsSource = responseData.items;
                CountAllStuff = responseData.total;
                
            }

            }
            catch (Exception ex)
            {
                var winmsg = new winMessageDialog(false, "خطا", "جستجوی اطلاعات با خطا مواجه شد" + Environment.NewLine + ex.Message, "error");
                winmsg.ShowDialog();
            }

            lblPleaseWait.Visibility = Visibility.Hidden;
            btnSearch.IsEnabled = true;

            // Rounds up so a partial last page counts: a total of 45 with 20 per page gives 2.25,
            // so 3 pages; a total of 0 gives 0 pages and an empty pager.
            pageCount = (int)Math.Ceiling(CountAllStuff / (double)pageSize);

            CreatePagination();
        }

        /// <summary>
        /// An empty filter is refused before any request; otherwise the search restarts at page 1
        /// so the page of an earlier query is not reused.
        /// </summary>
        private async void btnSearch_Click(object sender, RoutedEventArgs e)
        {
            if (txtFilter.Text == "")
            {
                var winmsg = new winMessageDialog(false, "اطلاعات", "لطفا شرح یا شناسه کالا / خدمت را وارد نمایید", "info");
                winmsg.ShowDialog();
                return;
            }

            currentPage = 1;

            await SearchData();
        }

        /// <summary>
        /// The try guards the cast of the selected row to StuffIdItem; a double-click with no
        /// selection does nothing.
        /// </summary>
        private void datagridStuffId_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (datagridStuffId.SelectedItem != null)
                {
                    StuffIdItem x = (StuffIdItem)datagridStuffId.SelectedItem;
                    TaxIdValue = x.stuffId;
                    TaxValue = x.vat;
                    this.Close();
                }
            }
            catch (Exception ex)
            {
                var winmsg = new winMessageDialog(false, "خطا", "انتخاب اطلاعات با خطا مواجه شد"+Environment.NewLine + ex.Message, "error");
                winmsg.ShowDialog();
            }
        }

        /// <summary>
        /// Same selection as a double-click, for the button; nothing happens without a selected
        /// row.
        /// </summary>
        private void btnSelect_Click(object sender, RoutedEventArgs e)
        {
            StuffIdItem x = (StuffIdItem)datagridStuffId.SelectedItem;
            if(x!=null)
            {

                TaxIdValue = x.stuffId;
                TaxValue = x.vat;
                this.Close();

            }
        }
        /// <summary>
        /// Shape of the search response: the total hit count, the page number and the items of that
        /// page.
        /// </summary>
        class StuffIdResponse
        {
            public int total { get; set; }
            public int page { get; set; }
            public List<StuffIdItem> items { get; set; }
        }
        class requestStuffId 
        {
            public string query { get; set; }
            public string type { get; set; }
            public int page { get; set; }
        }
        class StuffIdItem 
        {
            public int id { get; set; } 
            public string stuffId { get; set; }
            public string descriptionOfID { get; set; }
            public string vat { get; set; }
            public string taxable { get; set; } 
            public string runDate { get; set; }
            public string expirationDate { get; set; }
            public string createDate { get; set; }
            public string lastEditDate { get; set; }
            public string type { get; set; }
            public string pricingDescription { get; set; }
        }

        /// <summary>
        /// Cancelling every edit keeps the grid read-only while rows can still be selected.
        /// </summary>
        private void datagridStuffId_BeginningEdit(object sender, DataGridBeginningEditEventArgs e)
        {
            e.Cancel = true;
        }


        /// <summary>
        /// Rebuilds the pager from scratch. Up to 16 pages, every page gets a button. Beyond that
        /// it shows pages 1 to 5, a window of five middle pages and the last six pages, with
        /// ellipses between groups that are not adjacent. The button for currentPage gets the
        /// selected style.
        /// </summary>
        private void CreatePagination()
        {
            stkPagingButtons.Children.Clear();

            if (pageCount <= 16)//حداکثر تعداد خانه ها
            {
                for (int i = 1; i <= pageCount; i++)
                {
                    var button = new Button
                    {
                        Content = i.ToString(),
                        Tag = i,
                        Style = (i == currentPage) ? (Style)Application.Current.Resources["pagingButtonSelect"] : (Style)Application.Current.Resources["pagingButton"]
                    };

                    button.Click += PageButton_Click;
                    stkPagingButtons.Children.Add(button);
                }
            }
            else
            {
                bool showStartDot = true;
                bool showEndDot = true;

                int middle = pageCount / 2;

                int min = 1;
                int max = 5;

                int middleFirst = middle - 2;
                int middleSecond = middle + 2;

                // The last group spans six pages, from pageCount-5 through pageCount.
                int minLast = pageCount - 5;
                int maxLast = pageCount;

                // With 30 pages minLast is 25, so the end ellipsis disappears once currentPage
                // passes 21, and the start ellipsis appears only from page 9 on.
                if (currentPage > minLast - 4)
                {
                    showEndDot = false;
                }

                if (currentPage < max + 4)
                {
                    showStartDot = false;
                }

                // The middle window is fixed at pages 6 to 10 near the start and at minLast-5 to
                // minLast-1 near the end; otherwise it is centred on currentPage. With 30 pages,
                // page 1 shows 1-5, 6-10, …, 25-30; page 15 shows 1-5, …, 13-17, …, 25-30; page 22
                // shows 1-5, …, 20-24, 25-30.
                if (currentPage <= max + 3)
                {
                    middleFirst = max + 1;
                    middleSecond = max + 5;
                }
                if (currentPage >= minLast - 3)
                {
                    middleFirst = minLast - 5;
                    middleSecond = minLast - 1;
                }
                if (currentPage > max + 3 && currentPage < minLast - 3)
                {
                    middleFirst = currentPage - 2;
                    middleSecond = currentPage + 2;
                }

                for (int i = min; i <= max; i++)
                {
                    var button = new Button
                    {
                        Content = i.ToString(),
                        Tag = i,
                        Style = (i == currentPage) ? (Style)Application.Current.Resources["pagingButtonSelect"] : (Style)Application.Current.Resources["pagingButton"]
                    };

                    button.Click += PageButton_Click;
                    stkPagingButtons.Children.Add(button);
                }

                if (showStartDot)
                {
                    var pagingTextBlock = new TextBlock
                    {
                        Text = "...",
                        Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#6c7682")),
                        VerticalAlignment = VerticalAlignment.Center,
                        FontSize = 15,
                        Margin = new Thickness(10, 5, 10, 5)
                    };
                    stkPagingButtons.Children.Add(pagingTextBlock);
                }

                for (int i = middleFirst; i <= middleSecond; i++)
                {
                    var button = new Button
                    {
                        Content = i.ToString(),
                        Tag = i,
                        Style = (i == currentPage) ? (Style)Application.Current.Resources["pagingButtonSelect"] : (Style)Application.Current.Resources["pagingButton"]
                    };

                    button.Click += PageButton_Click;
                    stkPagingButtons.Children.Add(button);
                }

                if (showEndDot)
                {
                    var pagingTextBlock = new TextBlock
                    {
                        Text = "...",
                        Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#6c7682")),
                        VerticalAlignment = VerticalAlignment.Center,
                        FontSize = 15,
                        Margin = new Thickness(10, 5, 10, 5)
                    };
                    stkPagingButtons.Children.Add(pagingTextBlock);
                }

                for (int i = minLast; i <= maxLast; i++)
                {
                    var button = new Button
                    {
                        Content = i.ToString(),
                        Tag = i,
                        Style = (i == currentPage) ? (Style)Application.Current.Resources["pagingButtonSelect"] : (Style)Application.Current.Resources["pagingButton"]
                    };

                    button.Click += PageButton_Click;
                    stkPagingButtons.Children.Add(button);
                }
            }
        }

        /// <summary>
        /// The sender's Tag holds the int page number set by CreatePagination or by the previous
        /// and next handlers; after the reload, the grid scrolls back to its first row.
        /// </summary>
        private async void PageButton_Click(object sender, RoutedEventArgs e)
        {
            var clickedPage = (int)((Button)sender).Tag;
            currentPage = clickedPage;

            await SearchData();


            if (CountAllStuff > pageSize)
                CreatePagination();

            if (datagridStuffId.Items.Count > 0)
            {
                datagridStuffId.ScrollIntoView(datagridStuffId.Items[0]);
            }
            datagridStuffId.UpdateLayout();
        }


        /// <summary>
        /// Steps back by passing a throwaway button whose Tag is the previous page to
        /// PageButton_Click; that call is async void, so this handler returns before the page has
        /// loaded.
        /// </summary>
        private void btnPrev_Click(object sender, RoutedEventArgs e)
        {
            if (currentPage > 1)
            {
                PageButton_Click(new Button() { Tag = (currentPage - 1) }, new RoutedEventArgs());
            }
        }

        /// <summary>
        /// Forward counterpart, bounded by the pageCount of the last search.
        /// </summary>
        private void btnNext_Click(object sender, RoutedEventArgs e)
        {
            if (currentPage < pageCount)
            {
                PageButton_Click(new Button() { Tag = (currentPage + 1) }, new RoutedEventArgs());
            }
        }
    }
}
