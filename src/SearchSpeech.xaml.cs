/*
 * Searches the transcript text files in the configured folder for a phrase and lists the matching
 * recordings. The search button gathers every .txt file in the Folder setting. A background task
 * then checks those files in parallel. Meanwhile a 500 ms timer polls the shared bags and counter
 * and copies progress and matches onto the window through the dispatcher. The search ends when the
 * number of checked files equals the number gathered; the timer then stops and the button is
 * enabled again.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using DR;

namespace ZalroNo
{
    /// <summary>
    /// Interaction logic for SearchSpeech.xaml
    /// </summary>
    public partial class SearchSpeech : Window
    {
        /// <summary>
        /// Files gathered for the current search. It is only refilled from the search button's
        /// click handler, which disables the button until the timer reports completion.
        /// </summary>
        List<string> tosearch = new List<string>();
        ConcurrentBag<string> searchedFiles = new ConcurrentBag<string>();
        /// <summary>
        /// Matching recordings, added from worker threads; replaced with a fresh bag at the start
        /// of each search.
        /// </summary>
        ConcurrentBag<string> fnd = new ConcurrentBag<string>();
        Timer mainTimer = new Timer();
        /// <summary>
        /// Count of files finished, raised with Interlocked so concurrent workers do not lose
        /// increments; it drives the progress bar.
        /// </summary>
        int searched;

        public SearchSpeech()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // A System.Timers.Timer raises Elapsed on a pool thread, so the handler must
                // marshal every UI update through the Dispatcher.
                mainTimer.Elapsed += MainTimer_Elapsed;
                mainTimer.Interval = 500;
            }
            catch { }
        }

        string match = "String to match";

        private void MainTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                // Completion is judged by counts alone: a file is added to searchedFiles whether
                // it matched, failed or not. For example, 12 gathered and 12 checked ends the
                // search. With no files, 0 equals 0 and the first tick completes.
                if (tosearch.Count == searchedFiles.Count)
                {
                    mainTimer.Stop();
                    this.Dispatcher.BeginInvoke(new Action(() => {
                        pgBar.Value = searched;
                        searchList.ItemsSource = fnd.ToList();
                        System.Windows.MessageBox.Show("Search is Complete");
                        searchButton.IsEnabled = true;
                    }));
                }
                else
                {
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        pgBar.Value = searched;
                        searchList.ItemsSource = fnd.ToList();
                    }));
                }
            }
            catch { }
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            try
            {
                mainTimer.Stop();
                mainTimer.Dispose();
            }
            catch { }
        }

        private void searchButton_Click(object sender, RoutedEventArgs e)
        {
            match = searchText.Text;
            searchButton.IsEnabled = false;
            try
            {
                fnd = new ConcurrentBag<string>();
                searchedFiles = new ConcurrentBag<string>();
                searched = 0;
                tosearch.Clear();
                // If the folder cannot be listed, the exception skips to the outer catch with
                // tosearch still empty. The timer still starts and reports completion on its first
                // tick.
                foreach (string m in Directory.GetFiles(Globals.GetKey("Folder"), "*.txt"))
                {
                    try
                    {
                        tosearch.Add(m);
                    }
                    catch { }
                }
                pgBar.Maximum = tosearch.Count;
                Task.Factory.StartNew(() =>
                {
                    try
                    {
                        Parallel.ForEach(tosearch, new ParallelOptions { MaxDegreeOfParallelism = 16 },
                            fileToSearch =>
                            {
                                try
                                {
                                    // Both sides are upper-cased, so the match ignores case:
                                    // 'budget' finds 'BUDGET review'.
                                    if (Dlib.GetFileContents(fileToSearch).ToUpper().Contains(match.ToUpper()))
                                    {
                                        // Names containing TTS.txt are mapped to their recording,
                                        // e.g. call7TTS.txt becomes call7.mp3; other names are
                                        // listed unchanged.
                                        fnd.Add(fileToSearch.Replace("TTS.txt", ".mp3"));
                                    }
                                }
                                catch { }
                                finally
                                {
                                    // Placed in finally so unreadable files still count toward
                                    // completion and the progress total.
                                    searchedFiles.Add(fileToSearch);
                                    System.Threading.Interlocked.Increment(ref searched);
                                }
                            });
                    }
                    catch { }
                });
            }
            catch { }
            mainTimer.Start();
        }

        private void playButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Starts the listed path with its associated program; with nothing selected the
                // null reference is swallowed.
                Process.Start(searchList.SelectedItem.ToString());
            }
            catch { }
        }
    }
}
