/*
 * Loads live classes from LiveClassApiService into LiveClasses. getLiveClasses passes null as the
 * course id, and getCourseSpecificLiveClasses passes the given id. On failure, LiveClasses keeps
 * its previous value and a warning appears unless the message is masked.
 */
using LantaVia.ApiService.NetworkModels;
using LantaVia.ApiService.NetworkServices;
using LantaVia.Extenstions;

namespace LantaVia.ViewModels;

    public partial class LiveClassesViewModel : ObservableObject
    {
        [ObservableProperty]
        LiveClassList liveClasses;
        /// <summary>
        /// Despite its name, this field holds the API service, not a view model.
        /// </summary>
        private readonly LiveClassApiService viewModel;
    public LiveClassesViewModel(LiveClassApiService viewModel)
        {
            this.viewModel = viewModel;
            // An empty list gives bindings a non-null value before the first load.
            liveClasses = new LiveClassList();
        }

        /// <summary>
        /// Being async void, callers cannot await this or catch its exceptions.
        /// </summary>
        public async void getLiveClasses()
        {
            var response = await viewModel.GetLiveClassesList(null);
            if (response.Status == Status.Success && response.Data != null)
            {

                LiveClasses = response.Data;

            }
            else
            {

                if (!response.Message.ShouldMaskError())
                {
                    await Shell.Current.DisplayAlert("Warning", response.Message, "OK");


                }

            }


        }

        /// <summary>
        /// Same flow as getLiveClasses, but the course id is passed through unchanged.
        /// </summary>
        public async void getCourseSpecificLiveClasses(string courseId)
        {
            var response = await viewModel.GetLiveClassesList(courseId);
            if (response.Status == Status.Success && response.Data != null)
            {

                LiveClasses = response.Data;

            }
            else
            {

                if (!response.Message.ShouldMaskError())
                {
                    await Shell.Current.DisplayAlert("Warning", response.Message, "OK");


                }

            }
        }


    }
