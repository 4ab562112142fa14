using Microsoft.Maui.Controls;
using ZalreTia.CommonNoninjectables.Enums;
using ZalreTia.ViewModel.Common;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ZalreTia.ViewModel.Interfaces;

/// <summary>
/// A service to abstract the navigation of pages.
/// </summary>
/// <remarks>
/// The expectation is that a concrete class for the platform will extend this class,
/// and handle navigation to pages. Views are matched to ViewModels by this class making
/// use of a simple mapping between ViewModel and View provided by
/// <see cref="PageViewModel.View"/>.
/// </remarks>
public interface INavigationService
{
    /// <summary>
    /// View Type of top View from navigationPage stack.
    /// </summary>
    Type TypeOfTopPage { get; }

    /// <summary>
    /// Returns the view model bound to the top page of the stack.
    /// </summary>
    ZalreTia.ViewModel.Common.PageViewModel GetPageViewModelFromTopPageStack();

    /// <summary>
    /// Return a read-only representation of the View stack
    /// </summary>
    IReadOnlyList<PageViewModel> GetPageViewModelStack();

    /// <summary>
    /// Current page was set to equal TopPage of mainPage
    /// </summary>
    Page CurrentPage { get; }

    /// <summary>
    /// The navigation.
    /// </summary>
    INavigation Navigation { get; set; }

    /// <summary>
    /// Intializes the navigation service.
    /// </summary>
    /// <param name="flyoutPage">The flyout page.</param>
    void Initialize(ContentPage flyoutPage);

    /// <summary>
    /// Links a key to a page type; the push and replace calls that take a string key need it, and
    /// throw UnregisteredPageTypeException when the key is not set.
    /// </summary>
    void Configure(string key, Type pageType);

    /// <summary>
    /// Stores the view model type name as a string; GetLastFromHistory returns the last one stored.
    /// </summary>
    void AddToHistory(string viewModelType);

    string GetLastFromHistory();

    /// <summary>
    /// Push the view associated with the requested key
    /// </summary>
    /// <param name="key">ViewModel name (key)</param>
    /// <param name="animated">Should the views use an animation? (optional)</param>
    /// <exception cref="UnregisteredPageTypeException">No page type was registered with the given name</exception>
    [Obsolete("Use PushViewAsync(Type key, bool animated = true)")]
    Task PushViewAsync(string key, bool animated = true);

    /// <summary>
    /// Push the view associated with the requested key
    /// </summary>
    /// <param name="key">ViewModel name (key)</param>
    /// <param name="animated">Should the views use an animation? (optional)</param>
    /// <exception cref="UnregisteredPageTypeException">No page type was registered with the given name</exception>
    Task PushViewAsync(Type key, bool animated = true);
    /// <summary>
    /// Same as PushViewAsync(typeof(T), animated).
    /// </summary>
    Task PushViewAsync<T>(bool animated = true);

    /// <summary>
    /// Pushes a new View to the top of the stack without the requirement that it be attached to itself, 
    /// and sets the BindingContext as well.
    /// </summary>
    /// <param name="key">typeof(your_ViewModel_type)</param>
    /// <param name="animated">bool</param>
    /// <returns></returns>
    [Obsolete("Use PushModalAsync(Type key, bool animated = true)")]
    Task PushModalAsync(string key, bool animated = true);
    
    /// <summary>
    /// Pushes a new View to the top of the stack without the requirement that it be attached to itself, 
    /// and sets  the BindingContext as well.
    /// </summary>
    /// <param name="key">typeof(Page)</param>
    /// <param name="animated">bool</param>
    /// <returns></returns>
    Task PushModalAsync(Type key, bool animated = true);
    
    /// <summary>
    /// Replace old page by new one
    /// old page is removed from heap memory
    /// </summary>
    /// <param name="key">ViewModel name (key)</param>
    /// <exception cref="UnregisteredPageTypeException">No page type was registered with the given name</exception>
    Task ReplaceViewAsync(string key);
    
    /// <summary>
    /// Replace old page by new one
    /// old page is removed from heap memory
    /// </summary>
    /// <param name="key">ViewModel name (key)</param>
    /// <exception cref="UnregisteredPageTypeException">No page type was registered with the given name</exception>
    Task ReplaceViewAsync(Type key);
    
    /// <summary>
    /// Inserts page in current navigation stack before last page (current page)
    /// </summary>
    /// <param name="key">ViewModel name (key)</param>
    Task InsertPageBeforeLastPage(Type key);

    /// <summary>
    /// Go back to root page
    /// </summary>
    /// <param name="animated">Should the views use an animation? (optional)</param>
    Task GoBackToRootAsync(bool animated = true);
    
    /// <summary>
    /// Goes to the privacy policy page.
    /// </summary>
    /// <returns>Task</returns>
    Task GoToPrivacyPolicyPage();
    
    /// <summary>
    /// Goes to the change jobsite page.
    /// </summary>
    /// <returns>Task</returns>
    Task GoToChangeJobsitePage();

    /// <summary>
    /// Asynchronously redirects to the page of the type provided as a generic argument. 
    /// This method is designed to navigate between different pages within an application.
    /// </summary>
    /// <typeparam name="T">The type of the page to which to redirect.</typeparam>
    Task GoTo<T>();
    
    /// <summary>
    /// Sets landing page to rootPage after <see cref="ProfilePage"/>
    /// </summary>
    void SetLandingPageAsMain();

    /// <summary>
    /// Takes the object from the bucket preserving the state at the panel thisSender.
    /// <para>
    /// Use either "GoObjectTo" in a sender to push a receiver ( = receiver.Push()) to the
    /// navigation stack; or "PutObjectTo.." for navigation via Pop Back.
    /// </para>
    /// </summary>
    /// <typeparam name="TObjectToTakeType">Type of the Object that should be passed to the
    /// receiver page.
    /// <para>
    /// <br></br>
    /// .. Must implement the Interface <see cref="INavigateable"/>.
    /// </para>
    /// </typeparam>
    /// <param name="item">One of the predefined objects that should be passed to the Receiver
    /// page.</param>
    /// <param name="thisSender">this</param>
    /// <returns>The Object</returns>
    TObjectToTakeType TakeFromBucket<TObjectToTakeType>(BucketItem item, object thisSender);

    /// <summary>
    /// Checks the object existence in the bucket.
    /// </summary>
    /// <param name="item">One of the predefined objects that should be passed to receiver
    /// page </param>
    /// <returns>
    /// True if the Object was found in the bucket; otherwise return false.
    /// </returns>
    bool CheckBucketForItem(BucketItem item);

    /// <summary>
    /// Put object into the bucket for loading by ReceiverPage receiver in order to retain it's
    /// state
    /// <para>
    /// Use "Put" to pass objects ##BEFORE NavigateBackAsync- method of NavigationService to retain
    /// state.
    /// Either set a PERSIST-flag in the ReceiverPage or use Navigation.Unzip(ReceiverPage receiver,
    /// object somePersistentObjectIfAny);
    /// in order to pick it up from the bucket by the receiver... .
    /// </para>
    /// </summary>
    /// <param name="objToPass">The object that should be sent to ReceiverPage to retain its state.
    /// The object should be held in field "Data" of LastPageBucket class</param>
    /// <param name="item">One of the predefined objects that should be passed to Receiver
    /// page; shows the receiver what object should be expected</param>
    void PutToBucketBeforePopTo<TReceiverType>(object objToPass, BucketItem item);

    /// <summary>
    /// Adds a send object to the bucket.
    /// <para>
    /// Use "PutObject" to pass an object to retain the state in any page. This method happens within
    /// regular .NET Stack navigation and thus is different from PutObjectToBack. <br></br>
    /// Here you use "Push" and "Take" methods to retain state, while using NavService.<br></br>
    /// Use .Push().. to pass objects during forward navigation to retain state. </para>
    ///  <see cref="PutToBucketBeforePopTo{TReceiverType}(object, BucketItem)"/>: Use "Put" to pass
    /// objects during backward navigation to retain states of a receiver (the next page in the
    /// navigation chain)
    /// </summary>
    /// <param name="objToPass">The object that should be sent to ReceiverPage to retain its
    /// state.
    /// The object should be held in field "Data" of LastPageBucket class</param>
    /// <param name="item">One of the predefined objects that should be passed to receiver
    /// page</param>
    /// <param name="thisSender">this</param>
    void PutToBucketBeforePushTo<TReceiverType>(object objToPass, BucketItem item, object thisSender);

    /// <summary>
    /// Navigate back by one or more pages.
    /// <para>
    /// If NoOfPages = 1, the method goes back by one page.
    /// If NoOfPages = 2, the method goes back by two page and so on.
    /// </para>
    /// </summary>
    /// <param name="animated">True if transition is animated; false otherwise.</param>
    /// <param name="noOfPages">The number of pages to go back by.</param>
    Task NavigateBackAsync(bool animated = true, int noOfPages = 1);

    /// <summary>
    /// Allows multiple use of the same bucket content
    /// </summary>
    /// <param name="item">Type of item to be taken from bucket</param>
    /// <param name="thisSender">Which sender</param>
    /// <typeparam name="TObjectToTakeType">Type of an object to be taken</typeparam>
    /// <returns>Object to return</returns>
    TObjectToTakeType LookIntoBucketAt<TObjectToTakeType>(BucketItem item, object thisSender);
}
