/*
 * Shows a popup that either displays a note or lets the user draw a signature, depending on which
 * constructor is used. The page binds to itself, so the IsNoteView and Note setters notify the
 * view. When the page appears, it loads any given strokes into the signature pad. Save captures
 * the pad as a PNG of black strokes on white, stores the strokes, closes the popup and then raises
 * CallbackEvent so the caller can read SignatureStream and Strokes. Exit closes the popup without
 * raising the event.
 */
using Newtonsoft.Json;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Extensions;
using SignaturePad.Forms;
using System;
using System.IO;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Collections.Generic;

namespace meltetix
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopupDetailState : PopupPage
    {
        bool _isNoteView;
        string _note;
        public event EventHandler<Object> CallbackEvent;
        
        public PopupDetailState(string note)
        {
            InitializeComponent();
            // Binding to itself lets the XAML read IsNoteView and Note directly.
            BindingContext = this;

            IsNoteView = true;
            Note = note;
        }

        public PopupDetailState(IEnumerable<IEnumerable<Point>> strokes)
        {
            InitializeComponent();
            BindingContext = this;

            IsNoteView = false;

            // With null strokes, Strokes stays null and Load leaves the pad empty.
            if (strokes != null)
            {
                Strokes = strokes;
            }
        }

        public bool IsNoteView
        {
            get
            {
                return _isNoteView;
            }
            set
            {
                _isNoteView = value;
                // Passing null reports every property as changed, not only this one.
                OnPropertyChanged(null);
            }
        }

        public string Note
        {
            get
            {
                return _note;
            }
            set
            {
                _note = value;
                OnPropertyChanged(null);
            }
        }

        public Stream SignatureStream { get; set; }

        public IEnumerable<IEnumerable<Point>> Strokes { get; set; }

        async void Save_Clicked(object sender, EventArgs e)
        {
            if (!IsNoteView)
            {
                SignatureStream =
                    await SignaturePadView.GetImageStreamAsync(SignatureImageFormat.Png,
                    Color.Black, Color.White);

                Strokes = SignaturePadView.Strokes;
            }

            // The popup closes before Callback runs, so handlers see a closed page; in note mode
            // SignatureStream and Strokes are left unchanged.
            await Navigation.PopPopupAsync(true);

            Callback();
        }

        void Callback()
        {
            CallbackEvent?.Invoke(this, null);
        }

        async void Exit_Clicked(object sender, EventArgs e)
        {
            await Navigation.PopPopupAsync(true);
        }

        void Load()
        {
            // Strokes are restored only when both the pad and saved strokes exist.
            if (SignaturePadView != null)
            {
                if (Strokes != null)
                {
                    SignaturePadView.Strokes = Strokes;
                }
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            Load();
        }

        void Rotate_clicked(object sender, EventArgs e)
        {
            // A rotation of exactly 0 animates to 180, and any other value animates back to 0; the
            // animation is not awaited.
            if (SignaturePadFrame.Rotation == 0)
            {
                SignaturePadFrame.RotateTo(180);
                return;
            }
            SignaturePadFrame.RotateTo(0);
        }
    }
}
