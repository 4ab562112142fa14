/*
 * Checks a RequestModel for harm, either asynchronously on its own or synchronously against a
 * supplied RequestHarmInfoDto list.
 */
using ZalreTia.CommonNoninjectables.Classes;
using ZalreTia.CommonNoninjectables.DTOs;
using ZalreTia.CommonNoninjectables.Models;

namespace ZalreTia.Interfaces.Services.Request;

public interface IRequestDataInconsistencyCheckerService
{
    Task<HarmedResult> IsHarmed(RequestModel requestModel);
    HarmedResult IsHarmed(RequestModel requestModel, List<RequestHarmInfoDto> requestHarmInfoDtoList);
}
