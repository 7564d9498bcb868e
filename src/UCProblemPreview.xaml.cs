/*
 * Shows a preview of one problem as a question bitmap and an explanation bitmap.
 * OnPreviewImageChanged first clears the images. It then gets a source data file, either the
 * problem's temporary question file or one extracted by a ProblemReader into the image directory.
 * Next it fills a CreateImageEventArgs with that path, the output paths, a width and the
 * visibility flags taken from the check boxes. The bitmaps are read right after the CreateImage
 * handlers return, so those handlers must have written them by then. Dispose removes the image
 * directory and disposes the reader.
 */
using Dorlania.CYTETEC.PrintCreator.Search.DataReader;
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;

namespace Dorlania.CYTETEC.PrintCreator.Search
{
    /// <summary>
    /// UCProblemPreview.xaml の相互作用ロジック
    /// </summary>
    public partial class UCProblemPreview : UserControl, IDisposable
    {
        public event EventHandler<CreateImageEventArgs> CreateImage;

        /// <summary>
        /// Setting the directory also creates it when absent, so the output paths below always
        /// point into an existing folder.
        /// </summary>
        public string ImageDirectory
        {
            get { return imageDirectory; }
            set
            {
                imageDirectory = value;
                if (!Directory.Exists(imageDirectory))
                    Directory.CreateDirectory(imageDirectory);
            }
        }
        /// <summary>
        /// Dereferences selectedProblem without a null check, so reading it before a problem is
        /// selected throws.
        /// </summary>
        public string QuestionDataPath
        {
            get { return Path.Combine(GlobalMethod.CYTETECDataPath, selectedProblem.PathName, selectedProblem.FileName); }
        }
        /// <summary>
        /// Fixed file names inside the image directory, so each preview overwrites the bitmaps of
        /// the previous one.
        /// </summary>
        public string QuestionImagePath
        {
            get { return Path.Combine(imageDirectory, "question.bmp"); }
        }
        public string ExplanationImagePath
        {
            get { return Path.Combine(imageDirectory, "explanation.bmp"); }
        }
        private ProblemInfo selectedProblem { get; set; }
        private ProblemReader problemReader;
        private string imageDirectory;

        public UCProblemPreview()
        {
            InitializeComponent();
            ImageDirectory = GlobalMethod.CYTETECPreviewImagePath;

            problemReader = new ProblemReader();
        }

        /// <summary>
        /// Deletes the whole preview directory, including any bitmaps the handlers wrote, before
        /// the reader is disposed.
        /// </summary>
        public void Dispose()
        {
            GlobalMethod.DirectoryDelete(ImageDirectory);

            problemReader.Dispose();
        }

        /// <summary>
        /// The images are cleared and scrolled to the top before either early return, so having no
        /// subscriber or passing a null problem leaves an empty preview.
        /// </summary>
        public void OnPreviewImageChanged(ProblemInfo problem)
        {
            this.selectedProblem = problem;
            imageQuestion.Source = null;
            imageExplanation.Source = null;
            scrollViewerPreview.ScrollToHome();

            if (CreateImage == null)
                return;

            if (this.selectedProblem == null)
                return;

            // Extraction happens only when the problem has no temporary question file; isExtract
            // then makes the args use the extracted file and removes the extracted files at the
            // end.
            var isExtract = false;
            if (string.IsNullOrWhiteSpace(this.selectedProblem.TempQuestionFilePath))
            {
                problemReader.IdxBasePath = this.selectedProblem.IdxBasePath;
                problemReader.PathName = this.selectedProblem.PathName;
                problemReader.FileName = this.selectedProblem.FileName;
                problemReader.ExtractDataDirectory = ImageDirectory;
                problemReader.Extract();

                isExtract = true;
            }

            var e = new CreateImageEventArgs();
            setCreateImageEventArgs(e, isExtract);
            // Handlers run synchronously, and the images below are loaded only after every handler
            // has returned.
            CreateImage(this, e);

            updateImageQuestion(e);
            updateImageExplanation(e);
            // Clears any cursor override so the normal cursor is back once rendering is done.
            Mouse.OverrideCursor = null;

            // Extracted data is removed only after the handlers have used it and the bitmaps are
            // already in memory.
            if (isExtract)
                problemReader.DeleteExtractedFiles();
        }
        private void setCreateImageEventArgs(CreateImageEventArgs e, bool isExtract)
        {
            if (this.selectedProblem == null)
                return;

            if (isExtract)
            {
                e.QuestionDataPath = problemReader.QuestionFilePath;
            }
            else
            {
                e.QuestionDataPath = this.selectedProblem.TempQuestionFilePath;
            }
            // A missing source file falls back to blank.sdw in GlobalMethod.CYTETECExePath, so the
            // handlers still receive an existing input.
            if (!File.Exists(e.QuestionDataPath))
            {
                e.QuestionDataPath = Path.Combine(GlobalMethod.CYTETECExePath, "blank.sdw");
            }

            e.QuestionImagePath = QuestionImagePath;
            e.ExplanationImagePath = ExplanationImagePath;
            // The cast binds before the multiplication: a Width of 400.7 becomes 400 and gives
            // 800.
            e.ImageWidth = (int)this.stackPanelPreview.Width * 2;
            // IsChecked is bool?, so an indeterminate (null) box counts as unchecked.
            e.QuestionVisible = checkBoxQuestion.IsChecked == true;
            e.AnswerVisible = checkBoxAnswer.IsChecked == true;
            e.ExplanationVisible = checkBoxExplanation.IsChecked == true;
        }
        /// <summary>
        /// One question bitmap serves both flags. It is shown when either box is checked and the
        /// file exists, and it is collapsed in every other case.
        /// </summary>
        private void updateImageQuestion(CreateImageEventArgs e)
        {
            if (e.QuestionVisible || e.AnswerVisible)
            {
                if (File.Exists(e.QuestionImagePath))
                {
                    imageQuestion.Source = createBitmapImage(e.QuestionImagePath);
                    
                    imageQuestion.Visibility = Visibility.Visible;
                }
                else
                {
                    imageQuestion.Source = null;
                    imageQuestion.Visibility = Visibility.Collapsed;
                }
            }
            else
            {
                imageQuestion.Source = null;
                imageQuestion.Visibility = Visibility.Collapsed;
            }
        }
        private void updateImageExplanation(CreateImageEventArgs e)
        {
            if (e.ExplanationVisible && File.Exists(e.ExplanationImagePath))
            {
                imageExplanation.Source = createBitmapImage(e.ExplanationImagePath);
               
                imageExplanation.Visibility = Visibility.Visible;
            }
            else
            {
                imageExplanation.Source = null;
                imageExplanation.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Copies the file into memory and uses OnLoad caching, so decoding finishes inside
        /// EndInit. The stream can then be disposed without holding the file open, and the file can
        /// later be overwritten or deleted.
        /// </summary>
        private BitmapImage createBitmapImage(string imagePath)
        {
            var result = new BitmapImage();
            using (var stream = new MemoryStream(File.ReadAllBytes(imagePath)))
            {
                result.BeginInit();
                result.CacheOption = BitmapCacheOption.OnLoad;
                result.StreamSource = stream;
                result.EndInit();
            }
            return result;
        }

        /// <summary>
        /// Rebuilds the preview of the same problem using the new check box state.
        /// </summary>
        private void checkBoxProblem_Click(object sender, RoutedEventArgs e)
        {
            OnPreviewImageChanged(selectedProblem);
        }

        /// <summary>
        /// Only sets the boxes; setting IsChecked from code raises no Click, so the preview is not
        /// rebuilt until OnPreviewImageChanged runs again.
        /// </summary>
        public void SetLayoutPattern(bool? question, bool? answer, bool? explanation)
        {
            this.checkBoxQuestion.IsChecked = question;
            this.checkBoxAnswer.IsChecked = answer;
            this.checkBoxExplanation.IsChecked = explanation;
        }
    }
}
