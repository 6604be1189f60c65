/*
 * Builds the QList page entirely in code. It contains a title banner, a row of two queue buttons
 * above a park/exit order button, a status message, a scrollable order list and a horizontally
 * scrolling footer of eight labels. The fields keep references to these views and to the reading
 * state, so other parts of the partial class can update them. The buttons' Clicked events are
 * wired to handlers defined in those parts.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace ValroDor
{
    public partial class QList : ContentPage
    {
        /// <summary>
        /// These view references are set by InitializeComponent and stay null until it runs.
        /// </summary>
        StackLayout Main_Stack;
        Label Title_Label;
        Span Part_1;
        Span Part_2;
        Span Part_3;
        Span Part_4;
        Button P_B1;
        Button P_B2;
        Button P_C;
        Label Message_Label;
        Label Main_Label;
        Frame ScrollView_Fr;
        ScrollView myScrollView;
        ScrollView Info_Scrol;
        Label About_Label;
        Label Lang_Label;
        Label Feedback_Label;
        Label Info_Label;
        Label Online_Label;
        Label All_Users_Label;
        Label Camera_Label;
        Label Broad_Label;

        // Reading state shared by the parts of the page: the 4 s reading timer, whether it is
        // held, the orders waiting for the control system's answer and what the last read found.
        System.Threading.Timer TTimer;
        bool Stop_Program_Reading;
        int NoTry;
        bool Cancel_Requested;
        int can_request_time_out;
        bool Park_Exit_Order_Requested_P1;
        bool Park_Exit_Order_Requested_P2;
        bool Exit_Order_Requested;
        int Park_Exit_Order_time_out;
        bool Number_Found_P1;
        bool Number_Found_P2;
        int read_count_1;
        int read_count_2;
        bool Read_finished;
        bool Order_Starts;
        bool read_result;
        bool onetime;
        bool Push_Events_Added;
        bool onStart;
        bool Scrolled;
        bool Another_Order_InProcess_P1;
        bool Another_Order_InProcess_P2;
        bool Message_appeared;
        bool Display_Sound_Message;
        /// <summary>
        /// Static, so the value is shared by every QList instance. Being public, it can also be set
        /// from outside the page.
        /// </summary>
        public static bool Car_Retrieval_Reminder;
        static int server_number;
        static MediaSettings settings_0;
        static MediaSettings settings_1;

        /// <summary>
        /// LabelStyle_1 lives in a new ResourceDictionary that replaces any existing Resources.
        /// Only Part_1 uses it, which makes "ROBOT" red, bold and italic.
        /// </summary>
        private void InitializeComponent()
        {
            Style labelStyle = new Style(typeof(Label));
            labelStyle.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = Color.Red });
            labelStyle.Setters.Add(new Setter { Property = Label.FontAttributesProperty, Value = FontAttributes.Bold | FontAttributes.Italic });
            Resources = new ResourceDictionary();
            Resources.Add("LabelStyle_1", labelStyle);

            double mediumLabelSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label));
            double mediumButtonSize = Device.GetNamedSize(NamedSize.Medium, typeof(Button));

            Main_Stack = new StackLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                Spacing = 0,
                Padding = new Thickness(0, 30, 0, 5),
                Margin = new Thickness(0, 0, 0, 0),
            };

            // Title banner
            Part_1 = new Span
            {
                Text = "ROBOT",
                Style = (Style)Resources["LabelStyle_1"],
                FontSize = mediumLabelSize,
            };
            Part_2 = new Span
            {
                Text = "PARK",
                TextColor = Color.Black,
                FontAttributes = FontAttributes.Bold,
                FontSize = mediumLabelSize,
            };
            Part_3 = new Span
            {
                Text = " TOWER:",
                TextColor = Color.Red,
                FontAttributes = FontAttributes.Bold,
                FontSize = mediumLabelSize,
            };
            Part_4 = new Span
            {
                Text = " CAR PARK",
                TextColor = Color.Black,
                FontAttributes = FontAttributes.Bold,
                FontSize = mediumLabelSize,
            };
            Title_Label = new Label
            {
                LineBreakMode = LineBreakMode.WordWrap,
                HorizontalTextAlignment = TextAlignment.Center,
                FormattedText = new FormattedString { Spans = { Part_1, Part_2, Part_3, Part_4 } },
            };
            Main_Stack.Children.Add(new Frame
            {
                OutlineColor = Color.LightBlue,
                Padding = new Thickness(0, 1, 0, 1),
                Content = Title_Label,
            });

            // Queue buttons
            P_B1 = new Button
            {
                Text = "Parking 1 Q",
                FontSize = mediumButtonSize,
                FontAttributes = FontAttributes.Bold,
                Margin = new Thickness(0),
                BackgroundColor = Color.RoyalBlue,
                TextColor = Color.White,
            };
            P_B1.Clicked += P_B1_Clicked;
            Grid.SetColumn(P_B1, 0);

            P_B2 = new Button
            {
                Text = "Parking 2 Q",
                FontSize = mediumButtonSize,
                FontAttributes = FontAttributes.Bold,
                BackgroundColor = Color.Crimson,
                Margin = new Thickness(0),
                TextColor = Color.White,
            };
            P_B2.Clicked += P_B2_Clicked;
            Grid.SetColumn(P_B2, 1);

            Grid queueGrid = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Star },
                },
            };
            Grid.SetRow(queueGrid, 0);
            queueGrid.Children.Add(P_B1);
            queueGrid.Children.Add(P_B2);

            P_C = new Button
            {
                Text = "Park / Exit Order",
                FontSize = mediumButtonSize,
                FontAttributes = FontAttributes.Bold,
                Margin = new Thickness(2),
                TextColor = Color.White,
                BackgroundColor = Color.Green,
            };
            P_C.Clicked += P_C_Clicked;
            Grid.SetColumn(P_C, 0);

            Grid orderGrid = new Grid
            {
                ColumnDefinitions = { new ColumnDefinition { Width = GridLength.Star } },
            };
            Grid.SetRow(orderGrid, 1);
            orderGrid.Children.Add(P_C);

            Grid buttonsGrid = new Grid
            {
                RowSpacing = 0,
                RowDefinitions = { new RowDefinition { Height = GridLength.Star } },
            };
            buttonsGrid.Children.Add(queueGrid);
            buttonsGrid.Children.Add(orderGrid);

            Main_Stack.Children.Add(new Frame
            {
                OutlineColor = Color.LightBlue,
                Padding = new Thickness(0, 1, 0, 1),
                Content = buttonsGrid,
            });

            // Status message
            Message_Label = new Label
            {
                Text = "",
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                FontAttributes = FontAttributes.Italic,
                TextColor = Color.Black,
                BackgroundColor = Color.LavenderBlush,
                Margin = new Thickness(1),
                HorizontalTextAlignment = TextAlignment.Center,
            };
            Main_Stack.Children.Add(new Frame
            {
                OutlineColor = Color.LightBlue,
                Padding = new Thickness(0, 1, 0, 1),
                Content = Message_Label,
            });

            // List header
            Main_Label = new Label
            {
                Text = "Queue Order List",
                FontSize = mediumLabelSize,
                FontAttributes = FontAttributes.Bold,
                TextColor = Color.White,
                Margin = new Thickness(0),
                HorizontalTextAlignment = TextAlignment.Center,
            };
            Main_Stack.Children.Add(new Frame
            {
                OutlineColor = Color.LightBlue,
                Padding = new Thickness(0, 1, 0, 1),
                Content = Main_Label,
            });

            // Order list
            myScrollView = new ScrollView
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
            };
            ScrollView_Fr = new Frame
            {
                OutlineColor = Color.LightBlue,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(0, 1, 0, 1),
                Content = myScrollView,
            };
            Main_Stack.Children.Add(ScrollView_Fr);

            // Footer row
            About_Label = CreateFooterLabel(0, "About", Color.Orchid, LayoutOptions.Start);
            Lang_Label = CreateFooterLabel(1, "لغة:عربي", Color.DarkOrange, LayoutOptions.Center);
            Feedback_Label = CreateFooterLabel(2, "feedback", Color.Green, LayoutOptions.Center);
            Info_Label = CreateFooterLabel(3, "Info", Color.Orchid, LayoutOptions.Center);
            Online_Label = CreateFooterLabel(4, "", Color.Orchid, LayoutOptions.Center);
            All_Users_Label = CreateFooterLabel(5, "", Color.Black, LayoutOptions.Center);
            Camera_Label = CreateFooterLabel(6, "", Color.DeepPink, LayoutOptions.Center);
            Broad_Label = CreateFooterLabel(7, "", Color.OrangeRed, LayoutOptions.End);

            Grid footerGrid = new Grid
            {
                HeightRequest = 20,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Star },
                },
            };
            Grid.SetRow(footerGrid, 0);
            footerGrid.Children.Add(About_Label);
            footerGrid.Children.Add(Lang_Label);
            footerGrid.Children.Add(Feedback_Label);
            footerGrid.Children.Add(Info_Label);
            footerGrid.Children.Add(Online_Label);
            footerGrid.Children.Add(All_Users_Label);
            footerGrid.Children.Add(Camera_Label);
            footerGrid.Children.Add(Broad_Label);

            Grid footerHost = new Grid
            {
                RowSpacing = 0,
                RowDefinitions = { new RowDefinition { Height = GridLength.Star } },
            };
            footerHost.Children.Add(footerGrid);

            Info_Scrol = new ScrollView
            {
                HorizontalScrollBarVisibility = ScrollBarVisibility.Default,
                Orientation = ScrollOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = 70,
                Content = footerHost,
            };
            Main_Stack.Children.Add(new Frame
            {
                OutlineColor = Color.Khaki,
                Padding = new Thickness(0, 1, 0, 10),
                Content = Info_Scrol,
            });

            Content = Main_Stack;
        }

        /// <summary>
        /// Only sets the grid column as an attached property. The caller must still add the label
        /// to a grid for that column to apply.
        /// </summary>
        private Label CreateFooterLabel(int column, string text, Color textColor, LayoutOptions horizontalOptions)
        {
            Label label = new Label
            {
                Text = text,
                Margin = new Thickness(2),
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                TextColor = textColor,
                FontAttributes = FontAttributes.Bold,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = horizontalOptions,
            };
            Grid.SetColumn(label, column);
            return label;
        }
    }
}
