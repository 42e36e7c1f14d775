/*
 * Shows one game action as an Android fragment and handles the player's answer. OnCreateView
 * builds the title and text from the action, attaches optional image, audio or video media, and
 * adds radio buttons when there is more than one answer or a text field otherwise. OnResume shows
 * the question and its inputs only once videoShown is true. Tapping the ok image evaluates the
 * answer and updates score, tries and the finished state. ShowQuestionResult then saves the game
 * state and refreshes the location, either at once or after a feedback dialog. The action and
 * location live in static fields, so every instance shares the most recently constructed pair.
 */
using System;
using Android.Webkit;
using Android.Widget;
using Android.OS;
using System.Net;
using Android.Graphics;
using Android.Views;
using System.Linq;
using Android.Text;
using Android.Views.InputMethods;
using System.Text.RegularExpressions;

namespace RentaTia
{
	public class QuestionInfoFragment : Android.App.Fragment, Android.Views.View.IOnTouchListener
	{
		#region Class properties

		/// <summary>
		/// Static so that a fragment created later through the parameterless constructor still sees
		/// the action and location passed to the last two-argument constructor.
		/// </summary>
		private static CcAction _action;
		private static CcLocation _location;
		/// <summary>
		/// Gates what OnResume shows. It is set in OnCreateView for images, audio or no media, but
		/// for a video only once the video icon is tapped, so the question appears after returning
		/// from VideoActivity.
		/// </summary>
		private bool videoShown;

		private Android.Views.View _view;


		/// <summary>
		/// Set by the radio button click handler from the chosen answer's Correct flag, and later
		/// overridden when AnswerEvalType is 1 or 2.
		/// </summary>
		private bool correct;
		private bool IsMultipleChoice;

		public override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
		}

		#endregion

		#region Lifecycle methods

		public QuestionInfoFragment(CcAction action, CcLocation location)
		{
			_action = action;
			_location = location;
		}

		/// <summary>
		/// Android calls a public parameterless constructor when it recreates a fragment; this one
		/// relies on the static fields already being set.
		/// </summary>
		public QuestionInfoFragment()
		{
			var Action = _action;
		}

		/// <summary>
		/// The value -1 means no radio button has been chosen yet; the ok handler ignores taps
		/// until a choice sets it.
		/// </summary>
		private int mcAnswer = -1;
		public override void OnResume()
		{
			// _view is null until OnCreateView has run, so nothing is touched before the layout
			// exists.
			if (_view != null)
			{
				ImageView ok = (ImageView)_view.FindViewById(Resource.Id.okImage);

				if (videoShown)
				{
					ok.Visibility = ViewStates.Visible;
					_view.FindViewById<TextView>(Resource.Id.textViewQ).Visibility = ViewStates.Visible;

					// Uses the same "|__|" split as OnCreateView; with an empty title and a single
					// part, the title view is hidden entirely.
					var contentParts = _action.Description.Split(new string[] { "|__|" }, StringSplitOptions.None);

					if (string.IsNullOrEmpty(_action.Title) && contentParts.Length == 1)
					{
						_view.FindViewById<TextView>(Resource.Id.Title).Visibility = ViewStates.Gone;
					}

					// Info actions need no answer: the inputs are hidden, the ok button shows a
					// finish image, and it disappears once the action is finished.
					if (_action.Type == "Info")
					{
						_view.FindViewById<RadioGroup>(Resource.Id.mc).Visibility = ViewStates.Gone;
						_view.FindViewById<EditText>(Resource.Id.answer).Visibility = ViewStates.Gone;
						ok.SetImageResource(Resource.Drawable.finishquestionbubble);
						if (_action.Finished)
							ok.Visibility = ViewStates.Gone;
					}
					else
					{
						if (IsMultipleChoice)
						{
							_view.FindViewById<RadioGroup>(Resource.Id.mc).Visibility = ViewStates.Visible;
						}
						else
						{
							EditText etAnswer = (EditText)_view.FindViewById(Resource.Id.answer);
							etAnswer.Visibility = ViewStates.Visible;
							etAnswer.Hint = TextService.GetTexts(Resource.String.yourAnswer, GameService.Instance.GameData.Settings.Languages);
							double t;
							// If the correct answer parses as a number (commas turned into dots,
							// en-US rules), the phone keyboard is used so digits are easy to type.
							if (double.TryParse(_action.Answers.FirstOrDefault(a => a.Correct).Answer.Replace(',', '.'), System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.CreateSpecificCulture("en-US"), out t))
							{
								etAnswer.InputType = InputTypes.ClassPhone;
							}
						}
					}
				}
			}
			base.OnResume();
		}

		public override View OnCreateView(Android.Views.LayoutInflater inflater, Android.Views.ViewGroup container, Bundle savedInstanceState)
		{
			// Use this to return your custom view for this Fragment
			View root = inflater.Inflate(Resource.Layout.InfoQuestion, container, false);
			_view = root;

			var title = (TextView)root.FindViewById(Resource.Id.Title);
			var textView = (TextView)root.FindViewById(Resource.Id.textViewQ);

			// A description with the "|__|" separator holds a heading part and a question part.
			var contentParts = _action.Description.Split(new string[] { "|__|" }, StringSplitOptions.None);

			// Is the title empty? Then show default title in the local language
			if (!string.IsNullOrEmpty(_action.Title))
				title.Text = _action.Title;
			else
				title.Text = TextService.GetTexts(Resource.String.questionDefaultTitle, GameService.Instance.GameData.Settings.Languages);

			// Do we have more than 1 part in question content.?Display both in the title field and question field respectively
			// This is for keeping backwards compability of questions made with older game editor
			if (contentParts.Length > 1)
			{
				// With two parts, "Castle|__|When was it built?" puts "When was it built?" in the
				// text view and appends "Castle" to the title on a new line.
				textView.Text = contentParts[1];
				if (string.IsNullOrEmpty(_action.Title))
					title.Text = System.Environment.NewLine + contentParts[0];
				else
					title.Text = title.Text + System.Environment.NewLine + contentParts[0];
			}
			else
			{
				textView.Text = contentParts[0];
			}
			title.SetTypeface(Typeface.CreateFromAsset(Android.App.Application.Context.Assets, MainActivity.Font), TypefaceStyle.Normal);
			title.SetTextSize(Android.Util.ComplexUnitType.Dip, 20);
			textView.SetTypeface(Typeface.CreateFromAsset(Android.App.Application.Context.Assets, MainActivity.Font), TypefaceStyle.Normal);
			textView.SetTextSize(Android.Util.ComplexUnitType.Dip, 20);

			EditText etAnswer = (EditText)_view.FindViewById(Resource.Id.answer);

			// are there several possible correct answers => Multiple choice answer
			if (_action.Answers != null && _action.Answers.Count > 1)
			{
				IsMultipleChoice = true;
				RadioGroup radio = (RadioGroup)root.FindViewById(Resource.Id.mc);

				foreach (var answer in _action.Answers)
				{
					RadioButton rb = new RadioButton(Android.App.Application.Context);
					rb.Text = answer.Answer;
					// Each handler captures its own loop answer, since C# creates a fresh foreach
					// variable per iteration, and records that answer's id and correctness.
					rb.Click += (sender, e) =>
					{
						mcAnswer = answer.Id;
						correct = answer.Correct;
					};
					rb.SetTextColor(Android.Graphics.Color.Black);
					rb.SetTypeface(Typeface.CreateFromAsset(Android.App.Application.Context.Assets, MainActivity.Font), TypefaceStyle.Normal);
					rb.SetTextSize(Android.Util.ComplexUnitType.Dip, 20);
					radio.AddView(rb);
				}
			}
			else
				IsMultipleChoice = false;

			var mp3 = (ImageView)root.FindViewById(Resource.Id.mp3);
			var vid = (ImageView)root.FindViewById(Resource.Id.vid);

			// Is question video reference existing ?
			if (_action.Video != null && !string.IsNullOrEmpty(_action.Video.File))
			{
				// The whole path is lowercased, so the EndsWith checks below match extensions in
				// any case.
				var ext = _action.Video.File.ToLower();
				int bmpWidth = 0;
				// if it has one of the three ending mentioned here it will be an image
				if (ext.EndsWith(".jpg") || ext.EndsWith(".gif") || ext.EndsWith(".png"))
				{
					videoShown = true;
					var image = (ImageView)_view.FindViewById(Resource.Id.imageViewQ);
					// In offline mode Video.File is decoded as a local file path; otherwise it is
					// treated as a URL and downloaded asynchronously.
					if (!GameService.Instance.GameData.Settings.OnlineMedia)
					{
						Bitmap bitmap = BitmapFactory.DecodeFile(_action.Video.File);
						image.SetImageBitmap(bitmap);
						image.Visibility = ViewStates.Visible;
						bmpWidth = bitmap?.Width ?? 0;
					}
					else
					{
						try
						{
							// Query the image remotely, hide it if the file is not accessible
							WebClient wc = new WebClient();
							// The completion callback posts the bitmap to the UI thread. If the
							// download failed, reading e.Result throws, and the catch hides the
							// image.
							wc.DownloadDataCompleted += (sender, e) =>
							{
								try
								{
									Bitmap bm = BitmapFactory.DecodeByteArray(e.Result, 0, e.Result.Length);
									ActionActivity.Instance.RunOnUiThread(() => { _view.FindViewById<ImageView>(Resource.Id.imageViewQ).SetImageBitmap(bm); });
									bmpWidth = bm.Width;
								}
								catch { ActionActivity.Instance.RunOnUiThread(() => image.Visibility = ViewStates.Gone); }
							};
							wc.DownloadDataAsync(new Uri(_action.Video.File));
							// The image view is made visible right away, and the bitmap is filled
							// in when the download completes.
							image.Visibility = ViewStates.Visible;
						}
						catch
						{

						}
					}

					_view.ViewTreeObserver.GlobalLayout += (sender, args) =>
					{
					};
				}
				else if (ext.EndsWith(".mp3"))
				{
					mp3.Visibility = ViewStates.Visible;
					videoShown = true;
					// This local is captured by the click handler to block overlapping playback;
					// it is reset when playback completes or creation throws.
					bool soundPlaying = false;
					mp3.Click += (sender, e) =>
					{
						if (!soundPlaying)
						{
							try
							{
								// MediaPlayer.Create returns null when it cannot open the source,
								// so Start would throw and the catch clears soundPlaying.
								Android.Media.MediaPlayer mediaPlayer = Android.Media.MediaPlayer.Create(ActionActivity.Instance, Android.Net.Uri.Parse(_action.Video.File));
								soundPlaying = true;
								mediaPlayer.Start();
								mediaPlayer.Completion += (sendera, ea) =>
								{
									soundPlaying = false;
									mediaPlayer.Release();
								};
							}
							catch (Exception ex)
							{
								soundPlaying = false;
							}
						}
					};
				}
				else
				{
					vid.Visibility = ViewStates.Visible;
					vid.Click += (sender, e) =>
					{
						// videoShown becomes true only on this tap, so OnResume reveals the
						// question after VideoActivity closes.
						videoShown = true;

						Android.Content.Intent intent = new Android.Content.Intent(Android.App.Application.Context, typeof(VideoActivity));
						intent.PutExtra("videopath", _action.Video.File);
						StartActivity(intent);
					};
				}
			}
			else
			{
				// Without media the question is shown immediately on the next OnResume.
				videoShown = true;

			}

			var okImage = (ImageView)root.FindViewById(Resource.Id.okImage);
			okImage.Click += (sender, e) =>
			{
				// Info actions award their points, are marked finished and saved, and refresh the
				// location without a feedback dialog.
				if (_action.Type == "Info")
				{
					GameService.Instance.GameData.Settings.Score += _action.Points;
					_action.Finished = true;
					GameService.Instance.SaveGameState();
					ActionActivity.Instance.UpdateLocation();
					return;

				}

				if (IsMultipleChoice)
				{
					// A tap before any radio button is chosen does nothing.
					if (mcAnswer != -1)
					{
						_action.AnswerId = mcAnswer;
						_action.AnswerGiven = null;
						_action.DataSent = false;
						_action.Sent = false;
						// AnswerEvalType 1 counts every answer as right and 2 counts every answer
						// as wrong; any other value keeps the evaluated result.
						if (_action.AnswerEvalType == 1)
						{
							correct = true;
						}
						if (_action.AnswerEvalType == 2)
						{
							correct = false;
						}
						// A wrong answer uses a try. The action finishes when used tries reach
						// NrTries (NrTries -1 means unlimited) or on a right answer; with NrTries
						// 3, the third wrong answer finishes it.
						if (!correct)
						{
							_action.NrTriesUsed++;
						}
						if (_action.NrTries != -1 && _action.NrTriesUsed >= _action.NrTries)
						{
							_action.Finished = true;
						}
						if (correct)
						{
							_action.Finished = true;
						}

						// indicate by sound whether the answer was correct or not.
						if (correct)
						{
							GameService.Instance.GameData.Settings.Score += _action.Points;
							_location.LastQuestionRight = true;
							// Play sound when right answer is given
							if (GameService.Instance.GameData.Settings.QuestionFeedbackSoundEnabled)
							{
								MainActivity.Instance.RunOnUiThread(() =>
								{
									try { Android.Media.MediaPlayer mediaPlayer = Android.Media.MediaPlayer.Create(MainActivity.Instance, Resource.Raw.ok); mediaPlayer.Completion += (sendera, ea) => mediaPlayer.Release(); mediaPlayer.Start(); } catch { }
								});

							}
							// The game state is not saved here; ShowQuestionResult saves it,
							// either directly or from the dialog's OK button.
							ShowQuestionResult(true, _action, GameService.Instance.GameData.Settings.ShowFeedback);
						}
						else
						{
							GameService.Instance.GameData.Settings.Score -= _action.WrongPoints;
							_location.LastQuestionRight = false;
							// play a sound, when the answer was wrong
							if (GameService.Instance.GameData.Settings.QuestionFeedbackSoundEnabled)
							{
								MainActivity.Instance.RunOnUiThread(() =>
								{
									try { Android.Media.MediaPlayer mediaPlayer = Android.Media.MediaPlayer.Create(MainActivity.Instance, Resource.Raw.error); mediaPlayer.Completion += (sendera, ea) => mediaPlayer.Release(); mediaPlayer.Start(); } catch { }
								});
							}
							// After a wrong answer the dialog also appears while tries remain,
							// even with feedback off, so the player sees how many are left.
							ShowQuestionResult(false, _action, GameService.Instance.GameData.Settings.ShowFeedback || !_action.Finished);
						}
						return;
					}

				}
				else
				{
					// make sure that the textfield was not empty, otherwise display warning
					if (!string.IsNullOrEmpty(etAnswer.Text))
					{
						// Both sides are trimmed, lowercased and stripped of spaces, so " New York
						// " and "newyork" compare equal.
						var answer = etAnswer.Text.Trim().ToLower().Replace(" ", "");
						_action.AnswerId = -1;
						_action.AnswerGiven = answer;
						_action.DataSent = false;
						_action.Sent = false;


						InputMethodManager inputManager = (InputMethodManager)ActionActivity.Instance.GetSystemService(Android.Content.Context.InputMethodService);
						inputManager.HideSoftInputFromWindow(ActionActivity.Instance.CurrentFocus.WindowToken, HideSoftInputFlags.NotAlways);
						// as we just need our Answer here, we only need to retrieve the first one
						var correctAnswer = _action.Answers.First(f => f.Correct).Answer.Trim().ToLower().Replace(" ", "");
						// check if our answer was correct

						// is it a number or not ?
						bool isCorrect = false;
						double result;
						// A numeric correct answer is compared as a number: "3,5" and "3.5" both
						// give 3.5. Because commas become dots first, "1,000" parses as 1.
						// Non-numeric input never matches a numeric solution.
						if (double.TryParse(correctAnswer.Replace(',', '.'), System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.CreateSpecificCulture("en-US"), out result))
						{
							double answerNumber;
							if (double.TryParse(answer.Replace(',', '.'), System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.CreateSpecificCulture("en-US"), out answerNumber))
							{
								if (answerNumber == result)
									isCorrect = true;
							}
						}
						else
						{
							// Locale-dependent string comparison
							if (string.Compare(correctAnswer, answer, System.Globalization.CultureInfo.CurrentCulture,
										System.Globalization.CompareOptions.IgnoreNonSpace) == 0)
								isCorrect = true;
						}

						if (_action.AnswerEvalType == 1)
						{
							isCorrect = true;
						}
						if (_action.AnswerEvalType == 2)
						{
							isCorrect = false;
						}
						if (!isCorrect)
						{
							_action.NrTriesUsed++;
						}
						if (_action.NrTries != -1 && _action.NrTriesUsed >= _action.NrTries)
						{
							_action.Finished = true;
						}
						if (isCorrect)
						{
							_action.Finished = true;
						}
						// indicate by sound whether the answer was correct or not.
						if (isCorrect)
						{
							// Unlike the multiple-choice path, this branch saves the score
							// immediately as well.
							GameService.Instance.GameData.Settings.Score += _action.Points;
							GameService.Instance.SaveGameState();
							_location.LastQuestionRight = true;
							// Play sound when right answer is given
							if (GameService.Instance.GameData.Settings.QuestionFeedbackSoundEnabled)
							{
								MainActivity.Instance.RunOnUiThread(() =>
								{
									try { Android.Media.MediaPlayer mediaPlayer = Android.Media.MediaPlayer.Create(MainActivity.Instance, Resource.Raw.ok); mediaPlayer.Completion += (sendera, ea) => mediaPlayer.Release(); mediaPlayer.Start(); } catch { }
								});

							}
							ShowQuestionResult(true, _action, GameService.Instance.GameData.Settings.ShowFeedback);
						}
						else
						{
							GameService.Instance.GameData.Settings.Score -= _action.WrongPoints;
							GameService.Instance.SaveGameState();
							_location.LastQuestionRight = false;
							// play a sound, when the answer was wrong
							if (GameService.Instance.GameData.Settings.QuestionFeedbackSoundEnabled)
							{
								MainActivity.Instance.RunOnUiThread(() =>
								{
									try { Android.Media.MediaPlayer mediaPlayer = Android.Media.MediaPlayer.Create(MainActivity.Instance, Resource.Raw.error); mediaPlayer.Completion += (sendera, ea) => mediaPlayer.Release(); mediaPlayer.Start(); } catch { }
								});
							}
							ShowQuestionResult(false, _action, GameService.Instance.GameData.Settings.ShowFeedback || !_action.Finished);
						}
					}
				}


			};

			return root;
		}
		#endregion Lifecycle methods


		/// <summary>
		/// Without feedback it saves and refreshes the location at once. Otherwise it builds a
		/// dialog and defers saving and refreshing to the OK button.
		/// </summary>
		private void ShowQuestionResult(bool right, CcAction action, bool showFeedback)
		{
			if (!showFeedback)
			{
				GameService.Instance.SaveGameState();
				ActionActivity.Instance.UpdateLocation();
				return;
			}
			Android.App.AlertDialog alertDialog = new Android.App.AlertDialog.Builder(ActionActivity.Instance).Create();
			alertDialog.SetTitle("Answer");
			if (right)
			{
				string text = TextService.GetTexts(Resource.String.feedbackCorrectAnswerTop, GameService.Instance.GameData.Settings.Languages);
				text = text.Replace("|POINTS|", "" + action.Points);
				alertDialog.SetMessage(text);
			}
			else
			{
				// The solution comes from the first correct answer and is only revealed once the
				// action is finished.
				var solution = action.Answers.First(f => f.Correct).Answer;
				string solutionText = "";
				if (action.Finished)
				{
					string t = TextService.GetTexts(Resource.String.feedbackProvideAnswer, GameService.Instance.GameData.Settings.Languages, showDefaultTextIfEmpty: false);
					string appendix = t;
					// If the template contains "|ANSWER|" more than once, the first is removed and
					// the rest get the solution on a new line: "A |ANSWER| B |ANSWER|" becomes "A
					// B " followed by a newline and the solution.
					if (new Regex(Regex.Escape("|ANSWER|")).Matches(t).Count > 1)
					{
						appendix = new Regex(Regex.Escape("|ANSWER|")).Replace(t, "", 1);
						solution = System.Environment.NewLine + solution;
					}
					solutionText = System.Environment.NewLine + appendix.Replace("|ANSWER|", solution); // full sentence is given in language file e.g. de.xml
				}
				else
				{
					// Option: "Unlimited tries" has been choosen
					if (action.NrTries == -1)
						solutionText = System.Environment.NewLine + TextService.GetTexts(Resource.String.feedbackUnlimitedTriesLeft, GameService.Instance.GameData.Settings.Languages);
					else
					{
						// With NrTries 3 and 1 used, "|TRIES|" becomes 2; when no tries are left,
						// nothing is added.
						int triesLeft = action.NrTries - action.NrTriesUsed;
						if (triesLeft > 0)
							solutionText = System.Environment.NewLine + TextService.GetTexts(Resource.String.feedbackTriesLeft, GameService.Instance.GameData.Settings.Languages).Replace("|TRIES|", "" + triesLeft);
					}
				}

				if (action.WrongPoints != 0)
				{
					string text = TextService.GetTexts(Resource.String.feedbackWrongAnswerBottomLose, GameService.Instance.GameData.Settings.Languages, false);
					// The absolute value is used, so the message shows the same number whatever
					// the sign of WrongPoints.
					text = text.Replace("|POINTS|", "" + Math.Abs(action.WrongPoints));
					alertDialog.SetMessage(text + System.Environment.NewLine + solutionText);
				}

				else
					alertDialog.SetMessage(TextService.GetTexts(Resource.String.feedbackWrongAnswerBottom, GameService.Instance.GameData.Settings.Languages, false) + System.Environment.NewLine + solutionText);
			}
			alertDialog.SetButton(
				"OK", (s, ev) =>
				{
					GameService.Instance.SaveGameState();
					ActionActivity.Instance.UpdateLocation();
				});
			alertDialog.Show();
		}

		/// <summary>
		/// Returns true for every motion event, which consumes it; none of the cases does anything.
		/// </summary>
		public bool OnTouch(View v, MotionEvent e)
		{
			switch (e.Action)
			{
				case MotionEventActions.Down:
					break;
				case MotionEventActions.Up:
					break;
				case MotionEventActions.Move:
					break;
				case MotionEventActions.Cancel:
					break;

			}
			return true;
		}
	}
}
