/*
 * The native RstatProg that Module.cs declares: a client of rstatd (ONC RPC program 100001) on
 * libtirpc, which samples a host's statistics twice, interval seconds apart.
 */
#include <string.h>
#include <unistd.h>
#include <arpa/inet.h>
#include <rpc/rpc.h>
#include <rpcsvc/rstat.h>

typedef struct RstatProg {
	AUTH *auth;
	struct sockaddr_in local;
	int interval, timeOut;		/* seconds */
} RstatProg;

typedef struct HostStats {
	float usr, wio, sys, idl, load1, load5, load15;
	float pgpgin, pgpgout, intr, ipackets, opackets, collisions, swtch;
} HostStats;

/* A 28-byte string's chars: inline at offset 4, or from a capacity of 16 up behind a pointer there. */
static const char *chars(const unsigned char *str)
{
	const char *p = (const char *)str + 4;
	unsigned int cap;

	memcpy(&cap, str + 24, sizeof cap);
	if (cap >= 16)
		memcpy(&p, str + 4, sizeof p);
	return p;
}

RstatProg *ConstructRstatProg(RstatProg *thisPtr, const unsigned char *hname, int interval, int timeOut,
			      const unsigned char *localaddr)
{
	thisPtr->auth = authunix_create((char *)chars(hname), getuid(), getgid(), 0, NULL);
	memset(&thisPtr->local, 0, sizeof thisPtr->local);
	thisPtr->local.sin_family = AF_INET;
	thisPtr->local.sin_addr.s_addr = inet_addr(chars(localaddr));
	thisPtr->interval = interval;
	thisPtr->timeOut = timeOut;
	return thisPtr;
}

void DestroyRstatProg(RstatProg *thisPtr)
{
	if (thisPtr->auth)
		auth_destroy(thisPtr->auth);
}

static int sample(RstatProg *rp, struct sockaddr_in host, statstime *st)
{
	struct timeval wait = { rp->timeOut, 0 };
	int sock = socket(AF_INET, SOCK_DGRAM, IPPROTO_UDP);
	enum clnt_stat status = RPC_FAILED;
	CLIENT *cl;

	if (bind(sock, (struct sockaddr *)&rp->local, sizeof rp->local) == 0 && rp->auth
	    && (cl = clntudp_create(&host, RSTATPROG, RSTATVERS_TIME, wait, &sock)) != NULL) {
		cl->cl_auth = rp->auth;
		memset(st, 0, sizeof *st);
		status = clnt_call(cl, RSTATPROC_STATS, (xdrproc_t)xdr_void, NULL,
				   (xdrproc_t)xdr_statstime, (caddr_t)st, wait);
		clnt_destroy(cl);
	}
	close(sock);
	return status == RPC_SUCCESS;
}

HostStats *GetHostStats(RstatProg *thisPtr, HostStats *returnValue, int hostaddr)
{
	struct sockaddr_in host = { .sin_family = AF_INET, .sin_addr.s_addr = (in_addr_t)hostaddr };
	unsigned int left = thisPtr->interval;
	statstime a, b;
	double cpu[CPUSTATES], total = 0, secs;
	int i;

	if (!sample(thisPtr, host, &a))
		return NULL;
	while (left > 0)	/* sleep again when a signal cuts it short */
		left = sleep(left);
	if (!sample(thisPtr, host, &b))
		return NULL;
	for (i = 0; i < CPUSTATES; i++)
		total += cpu[i] = (unsigned int)(b.cp_time[i] - a.cp_time[i]);
	for (i = 0; i < CPUSTATES; i++)
		cpu[i] = total > 0 ? 100 * cpu[i] / total : 0;
	secs = (double)b.curtime.tv_sec - a.curtime.tv_sec + ((double)b.curtime.tv_usec - a.curtime.tv_usec) / 1e6;
	if (secs <= 0)
		secs = 1;
#define RATE(f) (float)((unsigned int)(b.f - a.f) / secs)
	*returnValue = (HostStats){
		cpu[0], cpu[1], cpu[2], cpu[3],
		(float)b.avenrun[0] / FSCALE, (float)b.avenrun[1] / FSCALE, (float)b.avenrun[2] / FSCALE,
		RATE(v_pgpgin), RATE(v_pgpgout), RATE(v_intr), RATE(if_ipackets), RATE(if_opackets),
		RATE(if_collisions), RATE(v_swtch)
	};
	return returnValue;
}
